/*
 * Kinds of parameter value, numbered from 1; the two list kinds carry a spaced display name
 * through Description.
 */
using System.ComponentModel;

namespace Brirerex.Parametros.Domain.Enums
{
    public enum TipoParametro
    {
        Texto = 1,
        Decimal = 2,
        Booleano = 3,
        Blob = 4,
        Data = 5,
        [Description("Lista Fixa")]
        ListaFixa = 6,
        [Description("Lista Dinâmica")]
        ListaDinamica = 7,
        Inteiro = 8
    }
}
