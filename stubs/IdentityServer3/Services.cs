// Stand-in for IdentityServer3.Core.Services and its Default implementations: the service contracts that Startup registers.
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using IdentityServer3.Core.Models;

namespace IdentityServer3.Core.Services
{
    public interface IDependencyResolver
    {
    }

    public interface IClientStore
    {
        Task<Client> FindClientByIdAsync(string clientId);
    }

    public interface IScopeStore
    {
        Task<IEnumerable<Scope>> FindScopesAsync(IEnumerable<string> scopeNames);
        Task<IEnumerable<Scope>> GetScopesAsync(bool publicOnly = true);
    }

    public interface IConsentStore
    {
        Task<Consent> LoadAsync(string subject, string client);
        Task UpdateAsync(Consent consent);
    }

    public interface IUserService
    {
        Task AuthenticateLocalAsync(LocalAuthenticationContext context);
        Task GetProfileDataAsync(ProfileDataRequestContext context);
    }

    public interface ICorsPolicyService
    {
        Task<bool> IsOriginAllowedAsync(string origin);
    }

    public interface IRedirectUriValidator
    {
        Task<bool> IsRedirectUriValidAsync(string requestedUri, Client client);
        Task<bool> IsPostLogoutRedirectUriValidAsync(string requestedUri, Client client);
    }
}

namespace IdentityServer3.Core.Services.Default
{
    public abstract class UserServiceBase : IUserService
    {
        public virtual Task AuthenticateLocalAsync(LocalAuthenticationContext context) => Task.FromResult(0);

        public virtual Task GetProfileDataAsync(ProfileDataRequestContext context) => Task.FromResult(0);
    }

    public class DefaultRedirectUriValidator : IRedirectUriValidator
    {
        /// <summary>
        /// Matches the URI exactly, including case, whereas the library's validator compares
        /// redirect URIs ignoring case.
        /// </summary>
        public virtual Task<bool> IsRedirectUriValidAsync(string requestedUri, Client client)
            => Task.FromResult(client.RedirectUris?.Contains(requestedUri) == true);

        public virtual Task<bool> IsPostLogoutRedirectUriValidAsync(string requestedUri, Client client)
            => Task.FromResult(client.PostLogoutRedirectUris?.Contains(requestedUri) == true);
    }

    /// <summary>
    /// Only AllowAll decides the result here. The library's service also checks a list of allowed
    /// origins when AllowAll is false.
    /// </summary>
    public class DefaultCorsPolicyService : ICorsPolicyService
    {
        public bool AllowAll { get; set; }

        public virtual Task<bool> IsOriginAllowedAsync(string origin) => Task.FromResult(AllowAll);
    }
}
