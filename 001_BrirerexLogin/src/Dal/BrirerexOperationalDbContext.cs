/*
 * IdentityServer3 operational context for consents and tokens on the BrirerexContext connection;
 * after the shared configurator runs, it renames their tables to ID_CONSENTS and ID_TOKENS.
 */
using Brirerex.Util.Dal;
using IdentityServer3.EntityFramework;
using IdentityServer3.EntityFramework.Entities;

namespace Brirerex.Login.Dal
{
	public class BrirerexOperationalDbContext : OperationalDbContext
	{
		public BrirerexOperationalDbContext()
			: base("BrirerexContext")
		{ }
		
		protected override void OnModelCreating(System.Data.Entity.DbModelBuilder modelBuilder)
		{
			DatabaseContextConfigurator.Config(modelBuilder);
			modelBuilder.Entity<Consent>().ToTable("ID_CONSENTS");
			modelBuilder.Entity<Token>().ToTable("ID_TOKENS");
		}
	}
}
