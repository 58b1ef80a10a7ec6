/*
 * Maps Perfil to CB_PERFIS keyed by PerfilId; the other columns keep their conventional mappings.
 */
using Brirerex.Login.Entities;
using System.Data.Entity.ModelConfiguration;

namespace Brirerex.Login.Dal
{
    public class PerfilEfConfig : EntityTypeConfiguration<Perfil>
    {
        public PerfilEfConfig()
        {
            ToTable("CB_PERFIS").HasKey(x => x.PerfilId);
        }
    }
}
