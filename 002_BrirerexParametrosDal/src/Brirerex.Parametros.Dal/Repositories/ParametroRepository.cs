/*
 * Repository for Parametro rows with queries filtered or grouped by Sistema.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Brirerex.Parametros.Domain.Entities;
using Brirerex.Parametros.Domain.Interfaces;
using Brirerex.Util.Dal;
using Brirerex.Util.Domain.Enums;

namespace Brirerex.Parametros.Dal.Repositories
{
    public class ParametroRepository : Repository<Parametro>, IParametroRepository
    {
        private readonly ParametrosContext _context;

        public ParametroRepository(ParametrosContext context) : base(context)
        {
            _context = context;
        }

        public List<Parametro> ObterParametrosLista(List<string> nomes, Sistema sistema)
        {
            // Contains becomes an IN filter in SQL, so an empty name list returns no rows and
            // unknown names are simply absent.
            return _context.Parametros
                .Where(x => nomes.Contains(x.Nome) && x.Sistema == sistema).ToList();
        }

        public IEnumerable BadgeSistemas()
        {
            // Yields one anonymous object per Sistema value with its row count, for example two
            // rows of one system give Quantidade 2.
            return _context.Parametros.GroupBy(p => p.Sistema)
                .Select(a => new { Sistema = a.Key, Quantidade = a.Count() })
                .ToList();
        }

        public IEnumerable<Parametro> ObterPorSistema(Sistema sistema)
        {
            // The query is deferred: it runs only when enumerated, and the context must still be
            // open then.
            return _context.Parametros.Where(p => p.Sistema == sistema);
        }
    }
}
