/*
 * Looks up IdentityServer clients in the Brirerex configuration database and maps each entity into
 * the IdentityServer Client model by hand. When a lookup misses, the requested ClientId is
 * inserted as a disabled placeholder client and the lookup still returns null.
 * BrirerexRedirectUriValidator later fills in URIs for such disabled clients. Because the class
 * lists IClientStore again, interface calls are mapped to this class's FindClientByIdAsync and not
 * to the base store's method.
 */
using IdentityServer3.Core.Logging;
using System;
using System.Data.Entity;
using System.Linq;
using System.Security.Claims;
using System.Threading.Tasks;
using clientModel = IdentityServer3.Core.Models;

namespace Brirerex.Login.Stores
{
    public class ClientStoreWrapper : IdentityServer3.EntityFramework.ClientStore, IdentityServer3.Core.Services.IClientStore
    {
        private static readonly ILog Logger = LogProvider.For<ClientStoreWrapper>();

        private readonly Dal.BrirerexClientConfigurationDbContext _context;

        public ClientStoreWrapper(IdentityServer3.EntityFramework.IClientConfigurationDbContext context)
            : base(context)
        {
            // The cast requires a BrirerexClientConfigurationDbContext; any other
            // IClientConfigurationDbContext throws InvalidCastException here.
            _context = (Dal.BrirerexClientConfigurationDbContext)context;
        }

        /// <summary>
        /// Returns null for a null or empty id, and also when no row matches. SingleOrDefaultAsync
        /// throws if two rows share the ClientId. Two properties map across different names:
        /// AllowAccessToAllGrantTypes becomes AllowAccessToAllCustomGrantTypes, and
        /// UpdateAccessTokenOnRefresh becomes UpdateAccessTokenClaimsOnRefresh. The
        /// collection-valued properties are converted by ConversorCliente.
        /// </summary>
        private async Task<clientModel.Client> ObterCliente(string clientId)
        {
            if (string.IsNullOrEmpty(clientId)) return null;

            var client = await _context.Clients.Where(c => c.ClientId == clientId).SingleOrDefaultAsync();

            if (client == null) return null;

            return new clientModel.Client
            {
                AbsoluteRefreshTokenLifetime = client.AbsoluteRefreshTokenLifetime,
                AccessTokenLifetime = client.AccessTokenLifetime,
                AccessTokenType = client.AccessTokenType,
                AllowAccessToAllCustomGrantTypes = client.AllowAccessToAllGrantTypes,
                AllowAccessToAllScopes = client.AllowAccessToAllScopes,
                AllowAccessTokensViaBrowser = client.AllowAccessTokensViaBrowser,
                AllowClientCredentialsOnly = client.AllowClientCredentialsOnly,
                AllowedCorsOrigins = ConversorCliente.ObterAllowedCorsOrigins(client),
                AllowedCustomGrantTypes = ConversorCliente.ObterCustomGrantTypes(client),
                AllowedScopes = ConversorCliente.ObterAllowedScopes(client),
                AllowRememberConsent = client.AllowRememberConsent,
                AlwaysSendClientClaims = client.AlwaysSendClientClaims,
                AuthorizationCodeLifetime = client.AuthorizationCodeLifetime,
                Claims = ConversorCliente.ObterClaims(client),
                ClientId = client.ClientId,
                ClientName = client.ClientName,
                ClientSecrets = ConversorCliente.ObterClientSecrets(client),
                ClientUri = client.ClientUri,
                Enabled = client.Enabled,
                EnableLocalLogin = client.EnableLocalLogin,
                Flow = client.Flow,
                IdentityProviderRestrictions = ConversorCliente.ObterProviderRestrictions(client),
                IdentityTokenLifetime = client.IdentityTokenLifetime,
                IncludeJwtId = client.IncludeJwtId,
                LogoUri = client.LogoUri,
                LogoutSessionRequired = client.LogoutSessionRequired,
                LogoutUri = client.LogoutUri,
                PostLogoutRedirectUris = ConversorCliente.ObterPostLogoutRedirectUris(client),
                PrefixClientClaims = client.PrefixClientClaims,
                RedirectUris = ConversorCliente.ObterRedirectUris(client),
                RefreshTokenExpiration = client.RefreshTokenExpiration,
                RefreshTokenUsage = client.RefreshTokenUsage,
                RequireConsent = client.RequireConsent,
                RequireSignOutPrompt = client.RequireSignOutPrompt,
                SlidingRefreshTokenLifetime = client.SlidingRefreshTokenLifetime,
                UpdateAccessTokenClaimsOnRefresh = client.UpdateAccessTokenOnRefresh
            };
        }

        /// <summary>
        /// Public and non-override; because IClientStore is re-implemented, IdentityServer's client
        /// lookups through the interface arrive here.
        /// </summary>
        public async Task<clientModel.Client> FindClientByIdAsync(string clientId)
        {
            var result = await ObterCliente(clientId);
            // Null is still returned after the insert, so the current request fails; the
            // placeholder only exists for later lookups and URI recording.
            if (result == null)
                IncluirClientePotencial(clientId);

            return result;
        }

        /// <summary>
        /// Builds a disabled implicit-flow client whose ClientName equals its ClientId, with access
        /// to all scopes. The identity token, access token, authorization code and sliding refresh
        /// lifetimes are each set to 3600 seconds, one hour. A null or empty id inserts nothing.
        /// </summary>
        private void IncluirClientePotencial(string clientId)
        {
            if (string.IsNullOrEmpty(clientId)) return;

            var client = new IdentityServer3.EntityFramework.Entities.Client
            {
                ClientId = clientId,
                ClientName = clientId,
                Enabled = false,
                AllowRememberConsent = true,
                AllowAccessTokensViaBrowser = true,
                Flow = clientModel.Flows.Implicit,
                AllowAccessToAllScopes = true,
                IdentityTokenLifetime = 3600,
                AccessTokenLifetime = 3600,
                AuthorizationCodeLifetime = 3600,
                SlidingRefreshTokenLifetime = 3600,
                RefreshTokenExpiration = clientModel.TokenExpiration.Absolute,
                EnableLocalLogin = true,
                AlwaysSendClientClaims = true,
            };

            // Any exception from Add or SaveChanges is logged and swallowed, so
            // FindClientByIdAsync returns null rather than throwing.
            try
            {
                _context.Clients.Add(client);
                _context.SaveChanges();
            }
            catch (Exception e)
            {
                Logger.ErrorException("Não foi possível incluir cliente potencial.", e);
            }
        }
    }
}
