// Stand-in for Owin's IAppBuilder and IdentityServer3's UseIdentityServer extension: the middleware is a handler of HttpListener requests.
using System;
using System.Net;
using System.Threading.Tasks;
using IdentityServer3.Core;
using IdentityServer3.Core.Configuration;

namespace Owin
{
    public interface IAppBuilder
    {
        IAppBuilder Use(object middleware, params object[] args);
    }

    public static class UseIdentityServerExtension
    {
        public static IAppBuilder UseIdentityServer(this IAppBuilder app, IdentityServerOptions options)
        {
            return app.Use(new Func<HttpListenerContext, Task>(new IdentityServerHandler(options).Invoke));
        }
    }
}
