/*
 * Serves scopes through IdentityServer's Entity Framework scope store, backed by a newly created
 * scope-configuration database context.
 */
using IdentityServer3.Core.Models;
using IdentityServer3.EntityFramework;
using System.Data.Entity;
using Brirerex.Login.Dal;

namespace Brirerex.Login.Stores
{
    public class BrirerexScopeStore : ScopeStore
    {
        public BrirerexScopeStore() : base(new BrirerexScopeConfigurationDbContext())
        {

        }
    }
}
