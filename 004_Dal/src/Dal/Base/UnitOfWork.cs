/*
 * Wraps an Entity Framework DbContext so that units of work can save changes and run an explicit
 * database transaction. Complete and CompleteAsync call SaveChanges. When a DbUpdateException's
 * innermost message starts with either of two Oracle error codes, they throw a BrirerexException
 * with a user-facing message; all other errors are rethrown. BeginTransaction stores the
 * transaction in a shared field, and CommitTransaction or RollbackTransaction later end and
 * dispose it, so BeginTransaction must be called first.
 */
using Brirerex.Util.Domain.Exceptions;
using Brirerex.Util.Domain.Interfaces;
using System;
using System.Data.Entity;
using System.Data.Entity.Infrastructure;
using System.Threading.Tasks;

namespace Brirerex.Util.Dal.Base
{
    /// <summary>
    /// Classe abstrata para criar a transação de dado 
    /// </summary>
    public abstract class UnitOfWork : IUnitOfWork
    {
        /// <summary>
        /// Assigned only by BeginTransaction, so it is null until then and committing or rolling
        /// back before that throws.
        /// </summary>
        protected DbContextTransaction Transaction;
        
        /// <summary>
        /// Owned by this unit of work, since Dispose disposes it.
        /// </summary>
        protected readonly DbContext Context;
        public UnitOfWork(DbContext context)
        {
            Context = context;
        }
        public virtual void Dispose()
        {
            Context.Dispose();
        }
        /// <summary>
        /// Returns the count of state entries that SaveChanges wrote.
        /// </summary>
        public virtual int Complete()
        {
            try
            {
                return Context.SaveChanges();
            }
            catch (DbUpdateException ex)
            {
                // The database error text sits two exception levels down, so an exception with
                // fewer levels is rethrown unchanged.
                if (ex.InnerException == null)
                    throw;

                if (ex.InnerException.InnerException == null)
                    throw;

                // Compares the first nine characters of the innermost message with the error code
                // and keeps the original exception as the inner exception.
                if (ex.InnerException.InnerException.Message.Substring(0,9) == "ORA-02291")
                    throw new BrirerexException("Não foi possível gravar as alterações pois o registro relacionado não foi encontrado.", ex);

                if (ex.InnerException.InnerException.Message.Substring(0, 9) == "ORA-02292")
                    throw new BrirerexException("Não foi possível excluir o registro pois o mesmo está relacionado à outra informação.", ex);

                // Any other database error propagates as the original DbUpdateException.
                throw;
            }
            catch (Exception e)
            {

                throw e;
            }
           
        }
        /// <summary>
        /// Applies the same error mapping as Complete, but awaits the save.
        /// </summary>
        public virtual async Task<int> CompleteAsync()
        {
            try
            {
                return await Context.SaveChangesAsync();
            }
            catch (DbUpdateException ex)
            {
                if (ex.InnerException == null)
                    throw;

                if (ex.InnerException.InnerException == null)
                    throw;

                if (ex.InnerException.InnerException.Message.Substring(0, 9) == "ORA-02291")
                    throw new BrirerexException("Não foi possível gravar as alterações pois o registro relacionado não foi encontrado.", ex);

                if (ex.InnerException.InnerException.Message.Substring(0, 9) == "ORA-02292")
                    throw new BrirerexException("Não foi possível excluir o registro pois o mesmo está relacionado à outra informação.", ex);

                throw;
            }
            catch (Exception e)
            {

                throw e;
            }
            
        }
        public virtual void BeginTransaction()
        {
            Transaction = Context.Database.BeginTransaction();
        }
        public virtual void RollbackTransaction()
        {
            Transaction.Rollback();
            // The field still points at the disposed transaction, so a new BeginTransaction is
            // needed before the next commit or rollback.
            Transaction.Dispose();
        }
        public virtual void CommitTransaction()
        {
            Transaction.Commit();
            Transaction.Dispose();
        }
    }
}
