/*
 * Extends the generic Parametro repository with lookups by Sistema, a lookup of several names
 * within one Sistema, and an untyped BadgeSistemas sequence.
 */
using System.Collections;
using System.Collections.Generic;
using Brirerex.Parametros.Domain.Entities;
using Brirerex.Util.Domain.Enums;
using Brirerex.Util.Domain.Interfaces;

namespace Brirerex.Parametros.Domain.Interfaces
{
    public interface IParametroRepository : IRepository<Parametro>
    {
        IEnumerable<Parametro> ObterPorSistema(Sistema sistema);
        List<Parametro> ObterParametrosLista(List<string> nomes, Sistema sistema);
        IEnumerable BadgeSistemas();
    }
}
