/*
 * Maps the Parametro entity onto the CB_PARAMETROS table for Entity Framework. It sets ParametroId
 * as the key, caps string lengths, marks which columns may hold null and renames most value
 * columns to upper-case underscore names. ParametrosContext adds an instance of it while building
 * its model, so these rules shape every query the repository sends.
 */
using System.Data.Entity.ModelConfiguration;
using Brirerex.Parametros.Domain.Entities;

namespace Brirerex.Parametros.Dal.Config
{
    public class ParametroEfConfig : EntityTypeConfiguration<Parametro>
    {
        public ParametroEfConfig()
        {
            ToTable("CB_PARAMETROS");

            HasKey(x => x.ParametroId);

            Property(x => x.Nome)
                .HasMaxLength(100);

            Property(x => x.Descricao)
                .HasMaxLength(1000);

            // Text values are limited to 2000 characters in the VALOR_TEXTO column.
            Property(x => x.ValorTexto)
                .HasMaxLength(2000)
                .HasColumnName("VALOR_TEXTO");

            Property(x => x.ValorInteiro)
                .IsOptional()
                .HasColumnName("VALOR_INTEIRO");

            // Precision 12 with scale 4 allows twelve digits, four of them after the point, so the
            // largest storable value is 99999999.9999.
            Property(x => x.ValorDecimal)
                .IsOptional()
                .HasPrecision(12, 4)
                .HasColumnName("VALOR_DECIMAL");

            Property(x => x.ValorBooleano).HasColumnName("VALOR_BOOLEANO");

            Property(x => x.ValorData)
                .IsOptional()
                .HasColumnName("VALOR_DATA");

            Property(x => x.CodigoAnterior)
                .IsOptional()
                .HasColumnName("CODIGO_ANTERIOR");

            // IsOptional lets these columns hold null, so a parameter may have no hidden flag or
            // group.
            Property(x => x.Oculto).IsOptional();

            Property(x => x.Grupo).IsOptional();

            // Both Arquivo members are stored as columns of the same row, so a file's bytes and
            // its type code (at most 10 characters) sit next to the parameter's other values.
            Property(x => x.Arquivo.ValorBlob)
                .IsOptional()
                .HasColumnName("VALOR_BLOB");

            Property(x => x.Arquivo.Tipo)
                .HasMaxLength(10)
                .HasColumnName("TIPO_ARQUIVO_BLOB");

            Property(x => x.UrlOpcoes)
                .HasMaxLength(1000)
                .HasColumnName("URL_OPCOES");

            Property(x => x.ParametroId)
                .HasColumnName("PARAMETRO_ID");

            Property(x => x.Tipo);

            Property(x => x.Inativo);

            Property(x => x.Sistema);
        }
    }
}
