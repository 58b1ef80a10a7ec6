/*
 * Converts the collection navigation properties of an Entity Framework client entity into the
 * plain lists and objects the IdentityServer Client model expects. ClientStoreWrapper calls each
 * method once per lookup. Each method projects the entries in collection order into a new list.
 * Select throws ArgumentNullException if the relevant collection is null.
 */
using IdentityServer3.Core.Models;
using IdentityServer3.EntityFramework.Entities;
using System.Collections.Generic;
using System.Linq;
using System.Security.Claims;
using Client = IdentityServer3.EntityFramework.Entities.Client;

namespace Brirerex.Login.Stores
{
    public class ConversorCliente
    {
        public static List<string> ObterCustomGrantTypes(Client client)
        {
            return client.AllowedCustomGrantTypes.Select(x => x.GrantType).ToList();
        }

        public static List<string> ObterAllowedCorsOrigins(Client client)
        {
            return client.AllowedCorsOrigins.Select(x => x.Origin).ToList();
        }

        internal static List<string> ObterAllowedScopes(Client client)
        {
            return client.AllowedScopes.Select(x => x.Scope).ToList();
        }

        /// <summary>
        /// Each stored claim becomes a new System.Security.Claims.Claim that carries only its Type
        /// and Value.
        /// </summary>
        internal static List<Claim> ObterClaims(Client client)
        {
            return client.Claims.Select(c => new Claim(c.Type, c.Value)).ToList();
        }

        /// <summary>
        /// Copies Description, Expiration, Type and Value into new Secret objects, leaving the
        /// stored value as it is.
        /// </summary>
        internal static List<Secret> ObterClientSecrets(Client client)
        {
            return client.ClientSecrets.Select(c => new Secret
            {
                Description = c.Description,
                Expiration = c.Expiration,
                Type = c.Type,
                Value = c.Value,
            }
            ).ToList();
        }

        internal static List<string> ObterProviderRestrictions(Client client)
        {
            return client.IdentityProviderRestrictions.Select(x => x.Provider).ToList();
        }

        internal static List<string> ObterPostLogoutRedirectUris(Client client)
        {
            return client.PostLogoutRedirectUris.Select(x => x.Uri).ToList();
        }

        internal static List<string> ObterRedirectUris(Client client)
        {
            return client.RedirectUris.Select(x => x.Uri).ToList();
        }
    }
}
