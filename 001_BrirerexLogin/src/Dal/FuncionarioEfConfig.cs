/*
 * Maps Funcionario to FUNCIONARIOS. FUN_SEQ is the key and an identity column, so the database
 * assigns it on insert, and Nome maps to FUN_NOME_FUNCIONARIO.
 */
using System.ComponentModel.DataAnnotations.Schema;
using Brirerex.Login.Entities;
using System.Data.Entity.ModelConfiguration;

namespace Brirerex.Login.Dal
{
	public class FuncionarioEfConfig : EntityTypeConfiguration<Funcionario>
	{
		public FuncionarioEfConfig()
		{
			this.ToTable("FUNCIONARIOS").HasKey(x => x.FuncionarioId);
			this.Property(x => x.FuncionarioId).HasColumnName("FUN_SEQ").HasDatabaseGeneratedOption(DatabaseGeneratedOption.Identity);
			this.Property(x => x.Nome).HasColumnName("FUN_NOME_FUNCIONARIO");
		}
	}
}
