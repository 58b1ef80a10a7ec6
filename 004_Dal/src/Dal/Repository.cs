/*
 * Generic data access over the DbContext's set for TEntity. Find and FindAsync check tracked
 * entities before querying. The other reads go to the database. Add, Update and Remove only change
 * tracking state, so nothing is written until the caller saves the context it passed in.
 */
using System;
using System.Collections.Generic;
using System.Data.Entity;
using System.Linq;
using System.Linq.Expressions;
using System.Threading.Tasks;
using Brirerex.Util.Domain.Interfaces;

namespace Brirerex.Util.Dal
{
    /// <summary>
    /// Repositório base sobre o DbContext informado
    /// </summary>
    public class Repository<TEntity> : IRepository<TEntity> where TEntity : class
    {
        protected readonly DbContext Context;

        public Repository(DbContext context)
        {
            Context = context;
        }

        private DbSet<TEntity> Entidades => Context.Set<TEntity>();

        public TEntity Get(object id) => Entidades.Find(id);

        public Task<TEntity> GetAsync(object id) => Entidades.FindAsync(id);

        public IEnumerable<TEntity> GetAll() => Entidades.ToList();

        public async Task<IEnumerable<TEntity>> GetAllAsync() => await Entidades.ToListAsync();

        public IEnumerable<TEntity> Find(Expression<Func<TEntity, bool>> predicate) => Entidades.Where(predicate).ToList();

        /// <summary>
        /// Throws when more than one row matches, and gives null when none does.
        /// </summary>
        public TEntity SingleOrDefault(Expression<Func<TEntity, bool>> predicate) => Entidades.SingleOrDefault(predicate);

        public Task<TEntity> SingleOrDefaultAsync(Expression<Func<TEntity, bool>> predicate) => Entidades.SingleOrDefaultAsync(predicate);

        public void Add(TEntity entity) => Entidades.Add(entity);

        public void AddRange(IEnumerable<TEntity> entities) => Entidades.AddRange(entities);

        public void Update(TEntity entity)
        {
            if (Context.Entry(entity).State == EntityState.Detached) Entidades.Attach(entity);
            // Marking the whole entity Modified makes the next save write every mapped column, not
            // only the ones that changed.
            Context.Entry(entity).State = EntityState.Modified;
        }

        public void Remove(TEntity entity) => Entidades.Remove(entity);

        public void RemoveRange(IEnumerable<TEntity> entities) => Entidades.RemoveRange(entities);

        /// <summary>
        /// An object of any other type throws InvalidCastException at the cast.
        /// </summary>
        public void Remove(object entity) => Entidades.Remove((TEntity)entity);
    }
}
