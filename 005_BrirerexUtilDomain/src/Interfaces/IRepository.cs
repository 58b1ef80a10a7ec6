/*
 * IRepository is a generic repository contract for a class entity. It covers lookup by key, full
 * listing, predicate queries, and adding, updating and removing one or many entities.
 */
using System;
using System.Collections.Generic;
using System.Linq.Expressions;
using System.Threading.Tasks;

namespace Brirerex.Util.Domain.Interfaces
{
    /// <summary>
    /// Interface utilizada como base para a estrutura de repositorio
    /// </summary>
    public interface IRepository<TEntity> where TEntity : class
    {
        TEntity Get(object id);
        Task<TEntity> GetAsync(object id);
        IEnumerable<TEntity> GetAll();
        Task<IEnumerable<TEntity>> GetAllAsync();
        /// <summary>
        /// Predicates are expression trees rather than plain delegates, so an implementation can
        /// inspect or translate them instead of only running them in memory.
        /// </summary>
        IEnumerable<TEntity> Find(Expression<Func<TEntity, bool>> predicate);
        TEntity SingleOrDefault(Expression<Func<TEntity, bool>> predicate);
        Task<TEntity> SingleOrDefaultAsync(Expression<Func<TEntity, bool>> predicate);
        void Add(TEntity entity);
        void AddRange(IEnumerable<TEntity> entities);
        void Update(TEntity entity);
        void Remove(TEntity entity);
        void RemoveRange(IEnumerable<TEntity> entities);
        /// <summary>
        /// This overload takes an untyped object, alongside the typed Remove above.
        /// </summary>
        void Remove(object entity);
    }
}
