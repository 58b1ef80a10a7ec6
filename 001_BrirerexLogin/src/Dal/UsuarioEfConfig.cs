/*
 * Maps Usuario to CB_USUARIOS, with an optional Funcionario by FuncionarioId and its Perfis
 * through the CB_USUARIOS_PERFIS join table.
 */
using Brirerex.Login.Entities;
using System.Data.Entity.ModelConfiguration;

namespace Brirerex.Login.Dal
{
    public class UsuarioEfConfig : EntityTypeConfiguration<Usuario>
    {
        public UsuarioEfConfig()
        {
            ToTable("CB_USUARIOS").HasKey(x => x.UsuarioId);
            HasOptional(x => x.Funcionario).WithMany().HasForeignKey(x => x.FuncionarioId);
            HasMany(x => x.Perfis).WithMany().Map(m => m.ToTable("CB_USUARIOS_PERFIS").MapLeftKey("USUARIO_ID").MapRightKey("PERFIL_ID"));
        }
    }
}
