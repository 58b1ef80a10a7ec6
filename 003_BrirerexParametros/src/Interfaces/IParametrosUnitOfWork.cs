/*
 * Unit of work that exposes the parameter repository and must be disposed after use.
 */
using System;
using Brirerex.Util.Domain.Interfaces;

namespace Brirerex.Parametros.Domain.Interfaces
{
    public interface IParametrosUnitOfWork : IUnitOfWork, IDisposable
    {
        IParametroRepository Parametros { get; }
    }
}
