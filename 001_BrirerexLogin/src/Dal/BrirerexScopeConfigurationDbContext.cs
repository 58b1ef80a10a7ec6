/*
 * IdentityServer3 scope configuration context on the BrirerexContext connection, used by
 * IncluirScopes to seed scopes. Scopes, scope claims and scope secrets are mapped to ID_ tables
 * after the shared configurator runs.
 */
using Brirerex.Util.Dal;
using IdentityServer3.EntityFramework;
using IdentityServer3.EntityFramework.Entities;

namespace Brirerex.Login.Dal
{
	public class BrirerexScopeConfigurationDbContext : ScopeConfigurationDbContext
	{
		public BrirerexScopeConfigurationDbContext()
			: base("BrirerexContext")
		{ }
		
		protected override void OnModelCreating(System.Data.Entity.DbModelBuilder modelBuilder)
		{
			DatabaseContextConfigurator.Config(modelBuilder);
			modelBuilder.Entity<Scope>().ToTable("ID_SCOPES");
			modelBuilder.Entity<ScopeClaim>().ToTable("ID_SCOPE_CLAIMS");
			modelBuilder.Entity<ScopeSecret>().ToTable("ID_SCOPE_SECRETS");
		}
	}
}
