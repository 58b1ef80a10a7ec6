/*
 * Holds a file's raw bytes in ValorBlob together with a Tipo text.
 */
namespace Brirerex.Parametros.Domain.ValueObjects
{
    public class DadosArquivo
    {
        public byte[] ValorBlob { get; set; }
        public string Tipo { get; set; }
    }
}
