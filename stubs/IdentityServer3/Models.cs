// Stand-in for IdentityServer3.Core.Models: the models that the project's stores and services build and read.
using System;
using System.Collections.Generic;
using System.Security.Claims;

namespace IdentityServer3.Core.Models
{
    public enum Flows { AuthorizationCode, Implicit, Hybrid, ClientCredentials, ResourceOwner, Custom, AuthorizationCodeWithProofKey, HybridWithProofKey }

    public enum TokenExpiration { Sliding, Absolute }

    public enum TokenUsage { ReUse, OneTimeOnly }

    public enum AccessTokenType { Jwt, Reference }

    public enum ScopeType { Identity, Resource }

    public class Secret
    {
        public string Description { get; set; }
        public DateTime? Expiration { get; set; }
        public string Type { get; set; }
        public string Value { get; set; }
    }

    /// <summary>
    /// Every property keeps its C# default here: lists are null, lifetimes are 0, and Enabled,
    /// RequireConsent and EnableLocalLogin are false. The library's Client constructor instead sets
    /// non-zero lifetimes, turns those flags on and creates empty lists.
    /// </summary>
    public class Client
    {
        public int AbsoluteRefreshTokenLifetime { get; set; }
        public int AccessTokenLifetime { get; set; }
        public AccessTokenType AccessTokenType { get; set; }
        public bool AllowAccessToAllCustomGrantTypes { get; set; }
        public bool AllowAccessToAllScopes { get; set; }
        public bool AllowAccessTokensViaBrowser { get; set; }
        public bool AllowClientCredentialsOnly { get; set; }
        public List<string> AllowedCorsOrigins { get; set; }
        public List<string> AllowedCustomGrantTypes { get; set; }
        public List<string> AllowedScopes { get; set; }
        public bool AllowRememberConsent { get; set; }
        public bool AlwaysSendClientClaims { get; set; }
        public int AuthorizationCodeLifetime { get; set; }
        public List<Claim> Claims { get; set; }
        public string ClientId { get; set; }
        public string ClientName { get; set; }
        public List<Secret> ClientSecrets { get; set; }
        public string ClientUri { get; set; }
        public bool Enabled { get; set; }
        public bool EnableLocalLogin { get; set; }
        public Flows Flow { get; set; }
        public List<string> IdentityProviderRestrictions { get; set; }
        public int IdentityTokenLifetime { get; set; }
        public bool IncludeJwtId { get; set; }
        public string LogoUri { get; set; }
        public bool LogoutSessionRequired { get; set; }
        public string LogoutUri { get; set; }
        public List<string> PostLogoutRedirectUris { get; set; }
        public bool PrefixClientClaims { get; set; }
        public List<string> RedirectUris { get; set; }
        public TokenExpiration RefreshTokenExpiration { get; set; }
        public TokenUsage RefreshTokenUsage { get; set; }
        public bool RequireConsent { get; set; }
        public bool RequireSignOutPrompt { get; set; }
        public int SlidingRefreshTokenLifetime { get; set; }
        public bool UpdateAccessTokenClaimsOnRefresh { get; set; }
    }

    public class ScopeClaim
    {
        public string Name { get; set; }
        public string Description { get; set; }
        public bool AlwaysIncludeInIdToken { get; set; }
    }

    /// <summary>
    /// Claims starts null and Enabled starts false. The library's Scope starts with an empty claim
    /// list and Enabled true.
    /// </summary>
    public class Scope
    {
        public string Name { get; set; }
        public string DisplayName { get; set; }
        public string Description { get; set; }
        public ScopeType Type { get; set; }
        public bool Required { get; set; }
        public bool Emphasize { get; set; }
        public bool Enabled { get; set; }
        public bool ShowInDiscoveryDocument { get; set; }
        public bool IncludeAllClaimsForUser { get; set; }
        public List<ScopeClaim> Claims { get; set; }
    }

    public class Consent
    {
        public string Subject { get; set; }
        public string ClientId { get; set; }
        public IEnumerable<string> Scopes { get; set; }
    }

    public class AuthenticateResult
    {
        public AuthenticateResult(string errorMessage)
        {
            ErrorMessage = errorMessage;
        }

        /// <summary>
        /// The principal carries only sub and name claims. The library's constructor also adds the
        /// authentication method, identity provider and authentication time claims.
        /// </summary>
        public AuthenticateResult(string subject, string name)
        {
            User = new ClaimsPrincipal(new ClaimsIdentity(new[] { new Claim("sub", subject), new Claim("name", name) }, "idsrv"));
        }

        public string ErrorMessage { get; }
        public ClaimsPrincipal User { get; }
        public bool IsError => ErrorMessage != null;
    }

    public class LocalAuthenticationContext
    {
        public string UserName { get; set; }
        public string Password { get; set; }
        public AuthenticateResult AuthenticateResult { get; set; }
    }

    public class ProfileDataRequestContext
    {
        public ClaimsPrincipal Subject { get; set; }
        public bool AllClaimsRequested { get; set; }
        public IEnumerable<string> RequestedClaimTypes { get; set; }
        public IEnumerable<Claim> IssuedClaims { get; set; }
    }
}
