/*
 * IProcessamentoArquivos is the contract for storing raw file bytes under the string key that
 * GravarArquivo returns. That key is later used to read the file as bytes or text, or to delete
 * it.
 */
using System.Threading.Tasks;

namespace Brirerex.Util.Domain.Interfaces
{
    public interface IProcessamentoArquivos
    {
        string GravarArquivo(byte[] bytesArquivo);
        Task<string> GravarArquivoAsync(byte[] bytesArquivo);
        byte[] ObterArquivoByteArray(string guidArquivo);
        string ObterArquivoString(string guidArquivo);
        void ExcluirArquivo(string guidArquivo);
        Task ExcluirArquivoAsync(string guidArquivo);
    }
}
