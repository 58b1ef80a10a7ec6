/*
 * Immutable pair of a code and a value, both set only by the constructor.
 */
namespace Brirerex.Util.Domain.Dtos
{
    public class Chave<TCodigo, TValor>
    {
        public Chave(TCodigo codigo, TValor valor)
        {
            Codigo = codigo;
            Valor = valor;
        }

        public TCodigo Codigo { get; }
        public TValor Valor { get; }
    }
}
