/*
 * IdentityServer3 client configuration context bound to the shared BrirerexContext connection, so
 * client data sits in the same database as the users. The shared configurator runs first, and then
 * each client entity is mapped to a table with the ID_ prefix.
 */
using Brirerex.Util.Dal;
using IdentityServer3.EntityFramework;
using IdentityServer3.EntityFramework.Entities;

namespace Brirerex.Login.Dal
{
	public class BrirerexClientConfigurationDbContext : ClientConfigurationDbContext
	{
		public BrirerexClientConfigurationDbContext()
			: base("BrirerexContext")
		{ }

		protected override void OnModelCreating(System.Data.Entity.DbModelBuilder modelBuilder)
		{
			DatabaseContextConfigurator.Config(modelBuilder);
			// Each ToTable call replaces the default table name of one
			// IdentityServer3.EntityFramework entity.
			modelBuilder.Entity<Client>().ToTable("ID_CLIENTS");
			modelBuilder.Entity<ClientSecret>().ToTable("ID_CLIENT_SECRETS");
			modelBuilder.Entity<ClientRedirectUri>().ToTable("ID_CLIENT_REDIRECT_URIS");
			modelBuilder.Entity<ClientPostLogoutRedirectUri>().ToTable("ID_CLIENT_POST_LOGOUT_RED_URIS");
			modelBuilder.Entity<ClientScope>().ToTable("ID_CLIENT_SCOPES");
			modelBuilder.Entity<ClientIdPRestriction>().ToTable("ID_CLIENT_ID_P_RESTRICTIONS");
			modelBuilder.Entity<ClientClaim>().ToTable("ID_CLIENT_CLAIMS");
			modelBuilder.Entity<ClientCustomGrantType>().ToTable("ID_CLIENT_CUSTOM_GRANT_TYPES");
			modelBuilder.Entity<ClientCorsOrigin>().ToTable("ID_CLIENT_CORS_ORIGINS");
		}
	}
}
