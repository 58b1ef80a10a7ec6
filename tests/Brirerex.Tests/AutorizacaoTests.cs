/*
 * Drives the authorize, consent, endsession and discovery endpoints through an in-process
 * Servidor, and also calls the client store and redirect validator directly. The constructor
 * rebuilds the database before each test. The tests expect the first request for an unknown client
 * id to leave a disabled "potential" client behind. Habilitar then does the administrator's part
 * in raw SQL: it enables that client and registers its URIs. Scopes are seeded once when a server
 * starts, and consent decisions are checked against what POST /consent stored.
 */
using System;
using System.Linq;
using System.Net;
using System.Net.Http;
using Brirerex.Login.Dal;
using Brirerex.Login.Services;
using Brirerex.Login.Stores;
using IdentityServer3.Core.Models;
using IdentityServer3.EntityFramework.Entities;
using Newtonsoft.Json.Linq;
using Xunit;

namespace Brirerex.Tests
{
    public class AutorizacaoTests
    {
        /// <summary>
        /// Ends in "scope=" so each caller appends the requested scope names, separated by spaces.
        /// </summary>
        private const string Autorizar = "/connect/authorize?client_id=app&redirect_uri=http://app/cb&scope=";

        public AutorizacaoTests()
        {
            Banco.Novo();
        }

        // O que o administrador faz com o cliente potencial: habilita-o e registra suas URIs
        private static void Habilitar(Servidor servidor)
        {
            // Makes sure the potential client exists. In a fresh database it is the first client
            // row, which is why the inserts below tie the URIs to Client_Id 1.
            servidor.Enviar(HttpMethod.Get, Autorizar + "openid");
            // Three statements in one call: enable every client, then register one redirect URI
            // and one post-logout URI.
            Banco.Executar("UPDATE ID_CLIENTS SET ENABLED = 1; INSERT INTO ID_CLIENT_REDIRECT_URIS (URI, Client_Id) VALUES ('http://app/cb', 1); INSERT INTO ID_CLIENT_POST_LOGOUT_RED_URIS (URI, Client_Id) VALUES ('http://app/saida', 1)");
        }

        [Fact]
        public void RegistraOClienteDesconhecidoComoPotencialDesabilitado()
        {
            using (var servidor = new Servidor())
            {
                var primeira = servidor.Enviar(HttpMethod.Get, Autorizar + "openid");
                // Registering the unknown client does not enable it, so the request is still
                // refused with the handler's 400 message.
                Assert.Equal(HttpStatusCode.BadRequest, primeira.StatusCode);
                Assert.Equal("Unknown client or not enabled: app", primeira.Content.ReadAsStringAsync().Result);
                Assert.Equal(HttpStatusCode.BadRequest, servidor.Enviar(HttpMethod.Get, Autorizar + "openid").StatusCode);
                // The second request is refused too and adds no duplicate: exactly one client row
                // exists. COUNT(*) comes back from SQLite as a long.
                Assert.Equal(1L, Banco.Executar("SELECT COUNT(*) FROM ID_CLIENTS"));
                Habilitar(servidor);
                // Once enabled and given the URI, the same request succeeds and the JSON carries
                // the stored client.
                Assert.Equal("app", (string)JObject.Parse(servidor.Texto(HttpMethod.Get, Autorizar + "openid"))["client"]["ClientId"]);
            }
        }

        [Fact]
        public void ClientePotencialTemOsPadroesEDepoisSuasColecoesConvertidas()
        {
            // Before the client has been saved by anyone, the lookup still gives null, yet it
            // leaves the row that Single below requires.
            Assert.Null(new BrirerexClientStore().FindClientByIdAsync("app").Result);
            using (var contexto = new BrirerexClientConfigurationDbContext())
            {
                var registro = contexto.Clients.Single();
                // One row in each child collection, to check that each converts into the model
                // client.
                registro.ClientSecrets.Add(new ClientSecret { Value = "segredo", Type = "SharedSecret", Description = "principal", Expiration = new DateTime(2030, 1, 1) });
                registro.AllowedScopes.Add(new ClientScope { Scope = "openid" });
                registro.Claims.Add(new ClientClaim { Type = "empresa", Value = "Brirerex" });
                registro.AllowedCorsOrigins.Add(new ClientCorsOrigin { Origin = "http://app" });
                registro.AllowedCustomGrantTypes.Add(new ClientCustomGrantType { GrantType = "custom" });
                registro.IdentityProviderRestrictions.Add(new ClientIdPRestriction { Provider = "idsrv" });
                contexto.SaveChanges();
            }

            var cliente = new BrirerexClientStore().FindClientByIdAsync("app").Result;
            // The defaults a potential client gets, in order: its name equals its id, it is
            // disabled, it uses the implicit flow, it has 3600-second lifetimes with absolute
            // refresh expiry, and the three flags are true.
            Assert.Equal(new object[] { "app", false, Flows.Implicit, true, true, 3600, 3600, TokenExpiration.Absolute, true },
                new object[] { cliente.ClientName, cliente.Enabled, cliente.Flow, cliente.AllowAccessToAllScopes, cliente.AllowRememberConsent, cliente.IdentityTokenLifetime, cliente.SlidingRefreshTokenLifetime, cliente.RefreshTokenExpiration, cliente.AlwaysSendClientClaims });
            var segredo = cliente.ClientSecrets.Single();
            Assert.Equal("segredo SharedSecret principal 2030", segredo.Value + " " + segredo.Type + " " + segredo.Description + " " + segredo.Expiration?.Year);
            Assert.Equal("empresa=Brirerex", cliente.Claims.Select(c => c.Type + "=" + c.Value).Single());
            // Each entity collection becomes a list of plain strings, one per row.
            Assert.Equal(new[] { "openid", "http://app", "custom", "idsrv" }, new[] { cliente.AllowedScopes, cliente.AllowedCorsOrigins, cliente.AllowedCustomGrantTypes, cliente.IdentityProviderRestrictions }.Select(x => x.Single()));
            Assert.Empty(cliente.RedirectUris);

            // o cliente potencial guarda as URIs que pede, para a revisão do administrador, sem que sejam aceitas
            Assert.False(new BrirerexRedirectUriValidator().IsRedirectUriValidAsync("http://app/cb", cliente).Result);
            // A new store is used so the list is read back from the database rather than from the
            // object handed to the validator.
            Assert.Equal(new[] { "http://app/cb" }, new BrirerexClientStore().FindClientByIdAsync("app").Result.RedirectUris);
        }

        [Fact]
        public void AceitaSoAsUrisRegistradasNoCliente()
        {
            using (var servidor = new Servidor())
            {
                Habilitar(servidor);
                Assert.Equal(HttpStatusCode.OK, servidor.Enviar(HttpMethod.Get, Autorizar + "openid").StatusCode);
                Assert.Equal(HttpStatusCode.OK, servidor.Enviar(HttpMethod.Get, "/connect/endsession?client_id=app&post_logout_redirect_uri=http://app/saida").StatusCode);
                // A URI not registered for the enabled client is refused with the handler's
                // plain-text message.
                Assert.Equal("Invalid redirect_uri: http://outro/cb", servidor.Texto(HttpMethod.Get, "/connect/authorize?client_id=app&redirect_uri=http://outro/cb&scope=openid"));
                Assert.Equal(HttpStatusCode.BadRequest, servidor.Enviar(HttpMethod.Get, "/connect/endsession?client_id=app&post_logout_redirect_uri=http://outro/saida").StatusCode);
                // The post-logout URI is registered, but only for "app", so an unknown client id
                // fails.
                Assert.Equal(HttpStatusCode.BadRequest, servidor.Enviar(HttpMethod.Get, "/connect/endsession?client_id=outro&post_logout_redirect_uri=http://app/saida").StatusCode);
            }
            var cliente = new BrirerexClientStore().FindClientByIdAsync("app").Result;
            Assert.Equal(new[] { "http://app/cb" }, cliente.RedirectUris);
            Assert.Equal(new[] { "http://app/saida" }, cliente.PostLogoutRedirectUris);
        }

        [Fact]
        public void SemeiaOsEscoposUmaVezELhesMostraNaDescoberta()
        {
            // Starts and stops a server only to seed the scopes, so the second start finds them
            // already present.
            using (new Servidor())
            {
            }
            using (var servidor = new Servidor())
            {
                var descoberta = JObject.Parse(servidor.Texto(HttpMethod.Get, "/.well-known/openid-configuration"));
                // The four seeded scopes, in the order the discovery document lists them.
                Assert.Equal(new[] { "openid", "email", "profile", "Brirerex.Api" }, descoberta["scopes_supported"].Select(x => (string)x));
            }
            // Still 8 scope claims after two starts, so the second start added no duplicates.
            Assert.Equal(8L, Banco.Executar("SELECT COUNT(*) FROM ID_SCOPE_CLAIMS"));
        }

        [Fact]
        public void GuardaOConsentimentoQueCobreSeusEscopos()
        {
            using (var servidor = new Servidor())
            {
                Habilitar(servidor);
                // Habilitar leaves consent off; this turns it on for every client.
                Banco.Executar("UPDATE ID_CLIENTS SET REQUIRE_CONSENT = 1");
                // With sub=7 the handler loads the stored consent; it reports pending when none
                // exists or when any requested scope is missing from it.
                bool Pendente(string escopos) => (bool)JObject.Parse(servidor.Texto(HttpMethod.Get, Autorizar + escopos + "&sub=7"))["consent_required"];

                // Trace: nothing is stored, so consent is pending; after "openid email" is stored,
                // "openid" and "openid email" are covered, but "profile" is not.
                Assert.True(Pendente("openid"));
                servidor.Enviar(HttpMethod.Post, "/consent", "sub", "7", "client_id", "app", "scope", "openid email");
                Assert.False(Pendente("openid"));
                Assert.False(Pendente("openid email"));
                Assert.True(Pendente("openid profile"));
            }
            // The stored scopes come back as one comma-joined column.
            Assert.Equal("openid,email", Banco.Executar("SELECT SCOPES FROM ID_CONSENTS WHERE SUBJECT = '7' AND CLIENT_ID = 'app'"));
        }

        [Fact]
        public void PermiteRequisicoesDeQualquerOrigem()
        {
            using (var servidor = new Servidor())
            {
                var mensagem = new HttpRequestMessage(HttpMethod.Get, "/.well-known/openid-configuration");
                mensagem.Headers.Add("Origin", "http://qualquer.origem");
                // The CORS policy allows this arbitrary origin, and the handler echoes it back.
                Assert.Equal(new[] { "http://qualquer.origem" }, servidor.Cliente.SendAsync(mensagem).Result.Headers.GetValues("Access-Control-Allow-Origin"));
            }
        }
    }
}
