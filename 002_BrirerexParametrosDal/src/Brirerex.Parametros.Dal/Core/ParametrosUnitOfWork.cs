/*
 * Unit of work that opens its own ParametrosContext and hands out a repository bound to that same
 * context.
 */
using Brirerex.Parametros.Dal.Repositories;
using Brirerex.Parametros.Domain.Interfaces;
using Brirerex.Util.Dal.Base;

namespace Brirerex.Parametros.Dal
{
    public class ParametrosUnitOfWork : UnitOfWork, IParametrosUnitOfWork
    {
        private readonly ParametrosContext _context;
        private IParametroRepository _parametros;        
                
        public ParametrosUnitOfWork() : base(new ParametrosContext())
        {
            // Keeps a typed reference to the context the base class holds.
            _context = (ParametrosContext)Context;
        }
        
        public IParametroRepository Parametros
        {
            get
            {
                // The repository is created on first access and then reused, so every caller
                // shares this unit's context.
                if (_parametros == null)
                    _parametros = new ParametroRepository(_context);

                return _parametros;
            }
        }  
    }
}
