/*
 * Starts the login host on a fresh local port and pairs it with an HttpClient so tests can send
 * synchronous requests. Dispose closes both the client and the listener.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Net.Http;
using Brirerex.Login.Host;

namespace Brirerex.Tests
{
    /// <summary>
    /// O host do servidor de login numa porta própria, com um cliente HTTP
    /// </summary>
    internal sealed class Servidor : IDisposable
    {
        /// <summary>
        /// Shared counter. The pre-increment means the first server uses 5181, and each later one
        /// gets the next port.
        /// </summary>
        private static int _porta = 5180;
        private readonly HttpListener _listener;
        public readonly HttpClient Cliente;

        public Servidor()
        {
            var url = "http://localhost:" + ++_porta + "/";
            _listener = Program.Iniciar(url);
            Cliente = new HttpClient { BaseAddress = new Uri(url) };
        }

        public HttpResponseMessage Enviar(HttpMethod metodo, string caminho, params string[] campos)
        {
            var mensagem = new HttpRequestMessage(metodo, caminho);
            if (metodo == HttpMethod.Post)
            {
                // campos alternates name and value. For example ("usuario","a","senha","b") yields
                // two fields. An odd trailing element is dropped by the integer division.
                mensagem.Content = new FormUrlEncodedContent(Enumerable.Range(0, campos.Length / 2).Select(i => new KeyValuePair<string, string>(campos[2 * i], campos[2 * i + 1])));
            }
            // Blocks on the async send so tests can stay synchronous.
            return Cliente.SendAsync(mensagem).Result;
        }

        public string Texto(HttpMethod metodo, string caminho, params string[] campos) => Enviar(metodo, caminho, campos).Content.ReadAsStringAsync().Result;

        public void Dispose()
        {
            Cliente.Dispose();
            _listener.Close();
        }
    }
}
