/*
 * Runs the login service as a console host. Main reads the listening URL from the "host.url" app
 * setting, starts serving, prints a ready line and then blocks. Iniciar lets Startup fill a
 * private IAppBuilder and starts an HttpListener. A background loop then hands each request to the
 * middleware chain without waiting for it, so several requests can be in flight at once; a request
 * that faults is logged and answered with 500.
 */
using System;
using System.Collections.Generic;
using System.Configuration;
using System.Net;
using System.Threading;
using System.Threading.Tasks;
using Owin;

namespace Brirerex.Login.Host
{
    /// <summary>
    /// O papel do host OWIN: cria o IAppBuilder, chama Startup.Configuration e serve HTTP com HttpListener
    /// </summary>
    public static class Program
    {
        public static void Main()
        {
            var url = ConfigurationManager.AppSettings["host.url"];
            using (Iniciar(url))
            {
                Console.WriteLine("Brirerex.Login em " + url);
                // Blocks the main thread for good, so the process lives until it is killed while
                // the background task keeps serving.
                Thread.Sleep(Timeout.Infinite);
            }
        }

        public static HttpListener Iniciar(string url)
        {
            var app = new AppBuilder();
            // Startup registers its middleware before the listener starts, so the list is complete
            // and stops changing before concurrent requests begin to read it.
            new Startup().Configuration(app);

            var listener = new HttpListener();
            listener.Prefixes.Add(url);
            listener.Start();
            Task.Run(async () =>
            {
                while (listener.IsListening)
                {
                    var contexto = await listener.GetContextAsync();
                    // Not awaited: the loop goes straight back to GetContextAsync, and only a
                    // faulted invocation reaches the continuation.
                    var _ = app.Invoke(contexto).ContinueWith(tarefa =>
                    {
                        Serilog.Log.Error(tarefa.Exception, "Falha ao atender {Url}", contexto.Request.Url);
                        contexto.Response.StatusCode = 500;
                        contexto.Response.Close();
                    }, TaskContinuationOptions.OnlyOnFaulted);
                }
            });
            return listener;
        }

        private class AppBuilder : IAppBuilder
        {
            private readonly List<Func<HttpListenerContext, Task>> _middlewares = new List<Func<HttpListenerContext, Task>>();

            public IAppBuilder Use(object middleware, params object[] args)
            {
                // Only a Func<HttpListenerContext, Task> is accepted; any other object throws
                // InvalidCastException, and args are ignored.
                _middlewares.Add((Func<HttpListenerContext, Task>)middleware);
                return this;
            }

            public async Task Invoke(HttpListenerContext contexto)
            {
                // Middlewares run in registration order, each awaited before the next, and every
                // one runs for every request.
                foreach (var middleware in _middlewares) await middleware(contexto);
            }
        }
    }
}
