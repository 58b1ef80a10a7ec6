/*
 * Makes IdentityServer's default CORS policy accept cross-origin requests from every origin.
 */
using IdentityServer3.Core.Services.Default;

namespace Brirerex.Login.Services
{
    public class BrirerexCorsPolicyService : DefaultCorsPolicyService
    {
        public BrirerexCorsPolicyService()
        {
            AllowAll = true;
        }
    }
}
