/*
 * Entity Framework context over the BrirerexContext connection that exposes the Parametro table.
 */
using System.Data.Entity;
using Brirerex.Parametros.Dal.Config;
using Brirerex.Parametros.Domain.Entities;
using Brirerex.Util.Dal;

namespace Brirerex.Parametros.Dal
{
    public class ParametrosContext : DbContext
    {
        internal ParametrosContext() : base("BrirerexContext")
        {
            // A null initializer stops EF from creating or migrating the schema, so the table must
            // already exist.
            Database.SetInitializer<ParametrosContext>(null);
        }

        public DbSet<Parametro> Parametros { get; set; }
        


        protected override void OnModelCreating(DbModelBuilder modelBuilder)
        {
            // Shared model settings are applied first, then the Parametro mapping is added.
            DatabaseContextConfigurator.Config(modelBuilder);

            modelBuilder.Configurations.Add(new ParametroEfConfig());            
        }
    }
}
