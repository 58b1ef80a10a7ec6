/*
 * Extends IdentityServer's default redirect URI checks so that a failed redirect or post-logout
 * URI is logged as a warning and, for a disabled client, appended to that client's database
 * record. The base result is always returned unchanged, so a rejected URI stays rejected for the
 * current request. The stored URI only counts once ClientStoreWrapper reloads the client, because
 * it builds RedirectUris and PostLogoutRedirectUris from these same entity collections. Together
 * with ClientStoreWrapper, which inserts unknown clients as disabled, a new client's URIs can be
 * collected before someone enables it.
 */
using Brirerex.Login.Dal;
using IdentityServer3.Core.Logging;
using IdentityServer3.Core.Models;
using IdentityServer3.Core.Services.Default;
using IdentityServer3.EntityFramework.Entities;
using System.Data.Entity;
using System.Linq;
using System.Threading.Tasks;
using Client = IdentityServer3.Core.Models.Client;

namespace Brirerex.Login.Services

{
    public class BrirerexRedirectUriValidator : DefaultRedirectUriValidator
    {
        private static readonly ILog Logger = LogProvider.For<BrirerexRedirectUriValidator>();

        public override Task<bool> IsPostLogoutRedirectUriValidAsync(string requestedUri, Client client)
        {

            var valid = base.IsPostLogoutRedirectUriValidAsync(requestedUri, client);

            // Reading Result waits for the base check to finish; a valid URI skips both the
            // warning and the insert.
            if (!valid.Result)
            {
                Logger.Warn($"Post Logout Redirect Uri: {requestedUri} não encontrada para o cliente: {client.ClientId}");
                // Enabled clients are only logged. A disabled client, such as a placeholder
                // ClientStoreWrapper inserted, gets the URI recorded.
                if (!client.Enabled) CriarPostLogoutRedirectUri(requestedUri, client.ClientId);
            }
            return valid;
        }

        public override Task<bool> IsRedirectUriValidAsync(string requestedUri, Client client)
        {
            var valid = base.IsRedirectUriValidAsync(requestedUri, client);

            if (!valid.Result)
            {
                Logger.Warn($"Redirect Uri: {requestedUri} não encontrada para o cliente: {client.ClientId}");
                // Same rule as the post-logout case: only a disabled client has the unmatched URI
                // stored.
                if (!client.Enabled) CriarRedirectUri(requestedUri, client.ClientId);
            }
            return valid;
        }

        /// <summary>
        /// Opens its own context, finds the client entity by ClientId and adds the URI to its
        /// RedirectUris. SingleOrDefault throws if two rows share the ClientId. When no row
        /// matches, nothing is added and SaveChanges has nothing to write.
        /// </summary>
        private Task<bool> CriarRedirectUri(string requestedUri, string clientId)
        {
            using (var dbContext = new BrirerexClientConfigurationDbContext())
            {
                var dbClient = dbContext.Clients.Where(x => x.ClientId == clientId).SingleOrDefault();

                if (dbClient != null)
                {
                    dbClient.RedirectUris.Add(new ClientRedirectUri
                    {
                        Uri = requestedUri,
                    });
                }

                dbContext.SaveChanges();
            }

            return Task.FromResult(true);
        }

        /// <summary>
        /// Mirrors CriarRedirectUri, but writes to the client's PostLogoutRedirectUris collection
        /// instead.
        /// </summary>
        private Task<bool> CriarPostLogoutRedirectUri(string requestedUri, string clientId)
        {
            using (var dbContext = new BrirerexClientConfigurationDbContext())
            {
                var dbClient = dbContext.Clients.Where(x => x.ClientId == clientId).SingleOrDefault();

                if (dbClient != null)
                {
                    dbClient.PostLogoutRedirectUris.Add(new ClientPostLogoutRedirectUri
                    {
                        Uri = requestedUri,
                    });
                }

                dbContext.SaveChanges();
            }

            return Task.FromResult(true);
        }
    }
}
