/*
 * IObterParametrosService is the contract for reading named parameters scoped by Sistema. It
 * returns one typed value, fills a dictionary with several values, or checks that a parameter
 * exists.
 */
using System.Collections.Generic;
using Brirerex.Util.Domain.Enums;

namespace Brirerex.Util.Domain.Interfaces
{
    public interface IObterParametrosService
    {
        T Executar<T>(Sistema sistema, string nome);

        Dictionary<string, object> Executar(Sistema sistema, params string[] nome);

        bool VerificarExistencia(Sistema sistema, string nome);
    }
}
