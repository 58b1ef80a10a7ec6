/*
 * Maps login attempts to CB_TENTATIVAS_LOGIN. Each attempt requires a user through UsuarioId, and
 * Usuario exposes no collection of attempts.
 */
using Brirerex.Login.Entities;
using System.Data.Entity.ModelConfiguration;

namespace Brirerex.Login.Dal
{
	public class TentativaLoginEfConfig : EntityTypeConfiguration<TentativaLogin>
	{
		public TentativaLoginEfConfig()
		{
			this.ToTable("CB_TENTATIVAS_LOGIN").HasKey(x => x.TentativaLoginId);
            this.HasRequired(x => x.Usuario).WithMany().HasForeignKey(x => x.UsuarioId);
		}
	}
}
