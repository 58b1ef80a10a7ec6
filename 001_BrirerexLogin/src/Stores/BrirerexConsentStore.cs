/*
 * Uses IdentityServer's Entity Framework consent store over a new operational database context.
 */
using Brirerex.Login.Dal;
using IdentityServer3.EntityFramework;

namespace Brirerex.Login.Stores
{
    public class BrirerexConsentStore : ConsentStore
    {
        public BrirerexConsentStore() : base(new BrirerexOperationalDbContext()) { }
    }
}
