// Stand-in for IdentityServer3.Core.Logging and IdentityServer3.Core.Extensions: a log that writes through Serilog's Log.Logger, and the subject of a principal.
using System;
using System.Security.Claims;
using System.Security.Principal;

namespace IdentityServer3.Core.Logging
{
    public interface ILog
    {
        void Warn(string message);
        void ErrorException(string message, Exception exception);
    }

    public static class LogProvider
    {
        /// <summary>
        /// Always logs through Serilog, where the library's LogProvider picks whichever logging
        /// library it finds or was given.
        /// </summary>
        public static ILog For<T>() => new SerilogLog(typeof(T));

        private class SerilogLog : ILog
        {
            private readonly Type _type;

            public SerilogLog(Type type)
            {
                _type = type;
            }

            public void Warn(string message) => Serilog.Log.ForContext(_type).Warning(message);

            public void ErrorException(string message, Exception exception) => Serilog.Log.ForContext(_type).Error(exception, message);
        }
    }
}

namespace IdentityServer3.Core.Extensions
{
    public static class PrincipalExtensions
    {
        public static string GetSubjectId(this IPrincipal principal)
            => (principal as ClaimsPrincipal)?.FindFirst("sub")?.Value ?? throw new InvalidOperationException("sub claim is missing");
    }
}
