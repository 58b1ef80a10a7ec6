/*
 * Entity Framework context for employees, users, profiles and login attempts on the
 * BrirerexContext connection, which the IdentityServer3 contexts also use. Model building runs the
 * shared configurator first and then registers one mapping class per entity set.
 */
using System.Data.Entity;
using Brirerex.Login.Entities;
using Brirerex.Util.Dal;

namespace Brirerex.Login.Dal
{
    public class AuthContext : DbContext
    {
        public IDbSet<Funcionario> Funcionarios { get; set; }
        public IDbSet<Usuario> Usuarios { get; set; }
        public IDbSet<Perfil> Perfis { get; set; }
        public IDbSet<TentativaLogin> TentativasLogin { get; set; }

        public AuthContext() : base("BrirerexContext")
        {
        }

        protected override void OnModelCreating(DbModelBuilder modelBuilder)
        {
            DatabaseContextConfigurator.Config(modelBuilder);
            modelBuilder.Configurations.Add(new FuncionarioEfConfig());
            modelBuilder.Configurations.Add(new UsuarioEfConfig());
            modelBuilder.Configurations.Add(new PerfilEfConfig());
            modelBuilder.Configurations.Add(new TentativaLoginEfConfig());
        }

    }
}
