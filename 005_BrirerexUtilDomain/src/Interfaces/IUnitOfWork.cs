/*
 * IUnitOfWork is a disposable unit-of-work contract with explicit begin, commit and rollback, and
 * Complete methods that return an int.
 */
using System;
using System.Threading.Tasks;

namespace Brirerex.Util.Domain.Interfaces
{
    public interface IUnitOfWork : IDisposable
    {
	    void BeginTransaction();
	    void RollbackTransaction();
		void CommitTransaction();
		int Complete();
		Task<int> CompleteAsync();
    }
}
