/*
 * Binds ClientStoreWrapper to a newly created client-configuration database context.
 */
using Brirerex.Login.Dal;

namespace Brirerex.Login.Stores
{
    public class BrirerexClientStore : ClientStoreWrapper
    {
        public BrirerexClientStore() : base(new BrirerexClientConfigurationDbContext()) { }
    }
}
