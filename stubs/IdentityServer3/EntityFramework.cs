// Stand-in for IdentityServer3.EntityFramework: the entities, contexts and stores that the login server's contexts and stores derive from.
using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;
using System.Data.Entity;
using System.Linq;
using System.Threading.Tasks;
using IdentityServer3.Core.Models;
using IdentityServer3.Core.Services;
using IdentityServer3.EntityFramework.Entities;

namespace IdentityServer3.EntityFramework.Entities
{
    public class Client
    {
        public virtual int Id { get; set; }
        public virtual bool Enabled { get; set; }
        public virtual string ClientId { get; set; }
        public virtual string ClientName { get; set; }
        public virtual string ClientUri { get; set; }
        public virtual string LogoUri { get; set; }
        public virtual bool RequireConsent { get; set; }
        public virtual bool AllowRememberConsent { get; set; }
        public virtual bool AllowAccessTokensViaBrowser { get; set; }
        public virtual Flows Flow { get; set; }
        public virtual bool AllowClientCredentialsOnly { get; set; }
        public virtual string LogoutUri { get; set; }
        public virtual bool LogoutSessionRequired { get; set; }
        public virtual bool RequireSignOutPrompt { get; set; }
        public virtual bool AllowAccessToAllScopes { get; set; }
        public virtual int IdentityTokenLifetime { get; set; }
        public virtual int AccessTokenLifetime { get; set; }
        public virtual int AuthorizationCodeLifetime { get; set; }
        public virtual int AbsoluteRefreshTokenLifetime { get; set; }
        public virtual int SlidingRefreshTokenLifetime { get; set; }
        public virtual TokenUsage RefreshTokenUsage { get; set; }
        public virtual bool UpdateAccessTokenOnRefresh { get; set; }
        public virtual TokenExpiration RefreshTokenExpiration { get; set; }
        public virtual AccessTokenType AccessTokenType { get; set; }
        public virtual bool EnableLocalLogin { get; set; }
        public virtual bool IncludeJwtId { get; set; }
        public virtual bool AlwaysSendClientClaims { get; set; }
        public virtual bool PrefixClientClaims { get; set; }
        public virtual bool AllowAccessToAllGrantTypes { get; set; }
        public virtual ICollection<ClientSecret> ClientSecrets { get; set; }
        public virtual ICollection<ClientRedirectUri> RedirectUris { get; set; }
        public virtual ICollection<ClientPostLogoutRedirectUri> PostLogoutRedirectUris { get; set; }
        public virtual ICollection<ClientScope> AllowedScopes { get; set; }
        public virtual ICollection<ClientIdPRestriction> IdentityProviderRestrictions { get; set; }
        public virtual ICollection<ClientClaim> Claims { get; set; }
        public virtual ICollection<ClientCustomGrantType> AllowedCustomGrantTypes { get; set; }
        public virtual ICollection<ClientCorsOrigin> AllowedCorsOrigins { get; set; }
    }

    public class ClientSecret
    {
        public virtual int Id { get; set; }
        public virtual string Value { get; set; }
        public virtual string Type { get; set; }
        public virtual string Description { get; set; }
        public virtual DateTime? Expiration { get; set; }
        [Required] public virtual Client Client { get; set; }
    }

    public class ClientRedirectUri
    {
        public virtual int Id { get; set; }
        public virtual string Uri { get; set; }
        [Required] public virtual Client Client { get; set; }
    }

    public class ClientPostLogoutRedirectUri
    {
        public virtual int Id { get; set; }
        public virtual string Uri { get; set; }
        [Required] public virtual Client Client { get; set; }
    }

    public class ClientScope
    {
        public virtual int Id { get; set; }
        public virtual string Scope { get; set; }
        [Required] public virtual Client Client { get; set; }
    }

    public class ClientIdPRestriction
    {
        public virtual int Id { get; set; }
        public virtual string Provider { get; set; }
        [Required] public virtual Client Client { get; set; }
    }

    public class ClientClaim
    {
        public virtual int Id { get; set; }
        public virtual string Type { get; set; }
        public virtual string Value { get; set; }
        [Required] public virtual Client Client { get; set; }
    }

    public class ClientCustomGrantType
    {
        public virtual int Id { get; set; }
        public virtual string GrantType { get; set; }
        [Required] public virtual Client Client { get; set; }
    }

    public class ClientCorsOrigin
    {
        public virtual int Id { get; set; }
        public virtual string Origin { get; set; }
        [Required] public virtual Client Client { get; set; }
    }

    public class Scope
    {
        public virtual int Id { get; set; }
        public virtual bool Enabled { get; set; }
        public virtual string Name { get; set; }
        public virtual string DisplayName { get; set; }
        public virtual string Description { get; set; }
        public virtual bool Required { get; set; }
        public virtual bool Emphasize { get; set; }
        public virtual int Type { get; set; }
        public virtual bool IncludeAllClaimsForUser { get; set; }
        public virtual bool ShowInDiscoveryDocument { get; set; }
        public virtual bool AllowUnrestrictedIntrospection { get; set; }
        public virtual ICollection<ScopeClaim> ScopeClaims { get; set; }
        public virtual ICollection<ScopeSecret> ScopeSecrets { get; set; }
    }

    public class ScopeClaim
    {
        public virtual int Id { get; set; }
        public virtual string Name { get; set; }
        public virtual string Description { get; set; }
        public virtual bool AlwaysIncludeInIdToken { get; set; }
        [Required] public virtual Scope Scope { get; set; }
    }

    /// <summary>
    /// This stub holds no secret value, type or expiry, unlike the library's entity, so scope
    /// secrets are never stored or read through it.
    /// </summary>
    public class ScopeSecret
    {
        public virtual int Id { get; set; }
        [Required] public virtual Scope Scope { get; set; }
    }

    public class Consent
    {
        [Key, Column(Order = 0)] public virtual string Subject { get; set; }
        [Key, Column(Order = 1)] public virtual string ClientId { get; set; }
        public virtual string Scopes { get; set; }
    }

    /// <summary>
    /// Only the composite key is modeled. The library's token entity also stores the subject,
    /// client, serialized token and expiry.
    /// </summary>
    public class Token
    {
        [Key, Column(Order = 0)] public virtual string Key { get; set; }
        [Key, Column(Order = 1)] public virtual int TokenType { get; set; }
    }
}

namespace IdentityServer3.EntityFramework
{
    public interface IClientConfigurationDbContext : IDisposable
    {
        DbSet<Entities.Client> Clients { get; set; }
    }

    public class ClientConfigurationDbContext : DbContext, IClientConfigurationDbContext
    {
        public ClientConfigurationDbContext(string connectionStringName) : base(connectionStringName) { }

        public DbSet<Entities.Client> Clients { get; set; }
    }

    public class ScopeConfigurationDbContext : DbContext
    {
        public ScopeConfigurationDbContext(string connectionStringName) : base(connectionStringName) { }

        public DbSet<Entities.Scope> Scopes { get; set; }
    }

    public class OperationalDbContext : DbContext
    {
        public OperationalDbContext(string connectionStringName) : base(connectionStringName) { }

        public DbSet<Entities.Consent> Consents { get; set; }
        public DbSet<Token> Tokens { get; set; }
    }

    /// <summary>
    /// Holds only the context and performs no lookup. The library's ClientStore implements
    /// IClientStore and finds clients by id, so anything built on this one must provide
    /// FindClientByIdAsync itself.
    /// </summary>
    public class ClientStore
    {
        protected readonly IClientConfigurationDbContext Context;

        public ClientStore(IClientConfigurationDbContext context)
        {
            Context = context;
        }
    }

    public class ScopeStore : IScopeStore
    {
        private readonly ScopeConfigurationDbContext _context;

        public ScopeStore(ScopeConfigurationDbContext context)
        {
            _context = context;
        }

        public async Task<IEnumerable<Core.Models.Scope>> FindScopesAsync(IEnumerable<string> scopeNames)
        {
            var nomes = scopeNames.ToList();
            var scopes = await _context.Scopes.Include(x => x.ScopeClaims).Where(x => nomes.Contains(x.Name)).ToListAsync();
            return scopes.Select(Converter).ToList();
        }

        public async Task<IEnumerable<Core.Models.Scope>> GetScopesAsync(bool publicOnly = true)
        {
            var scopes = await _context.Scopes.Include(x => x.ScopeClaims).Where(x => !publicOnly || x.ShowInDiscoveryDocument).ToListAsync();
            return scopes.Select(Converter).ToList();
        }

        /// <summary>
        /// The conversion carries no scope secrets or unrestricted-introspection flag, both of
        /// which the library maps onto its scope model.
        /// </summary>
        private static Core.Models.Scope Converter(Entities.Scope scope) => new Core.Models.Scope
        {
            Name = scope.Name,
            DisplayName = scope.DisplayName,
            Description = scope.Description,
            Type = (ScopeType)scope.Type,
            Required = scope.Required,
            Emphasize = scope.Emphasize,
            Enabled = scope.Enabled,
            ShowInDiscoveryDocument = scope.ShowInDiscoveryDocument,
            IncludeAllClaimsForUser = scope.IncludeAllClaimsForUser,
            Claims = scope.ScopeClaims.Select(c => new Core.Models.ScopeClaim { Name = c.Name, Description = c.Description, AlwaysIncludeInIdToken = c.AlwaysIncludeInIdToken }).ToList()
        };
    }

    public class ConsentStore : IConsentStore
    {
        private readonly OperationalDbContext _context;

        public ConsentStore(OperationalDbContext context)
        {
            _context = context;
        }

        public async Task<Core.Models.Consent> LoadAsync(string subject, string client)
        {
            var consent = await _context.Consents.FindAsync(subject, client);
            if (consent == null) return null;
            // A row whose Scopes column is null throws on Split here, where the library returns an
            // empty scope list.
            return new Core.Models.Consent { Subject = consent.Subject, ClientId = consent.ClientId, Scopes = consent.Scopes.Split(new[] { ',' }, StringSplitOptions.RemoveEmptyEntries) };
        }

        public async Task UpdateAsync(Core.Models.Consent consent)
        {
            var registro = await _context.Consents.FindAsync(consent.Subject, consent.ClientId);
            if (registro == null)
            {
                registro = new Entities.Consent { Subject = consent.Subject, ClientId = consent.ClientId };
                _context.Consents.Add(registro);
            }
            // A null or empty scope list is saved as an empty string and the row is kept, whereas
            // the library's ConsentStore removes the consent row in that case.
            registro.Scopes = string.Join(",", consent.Scopes ?? Enumerable.Empty<string>());
            await _context.SaveChangesAsync();
        }
    }
}
