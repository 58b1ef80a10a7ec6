// Stand-in for IdentityServer3.Core.Configuration: the options that Startup fills in.
using System;
using System.Collections.Generic;
using System.Security.Cryptography.X509Certificates;
using IdentityServer3.Core.Services;

namespace IdentityServer3.Core.Configuration
{
    public class IdentityServerOptions
    {
        public string SiteName { get; set; }
        public X509Certificate2 SigningCertificate { get; set; }
        public IdentityServerServiceFactory Factory { get; set; }
        public EventsOptions EventsOptions { get; set; }
        /// <summary>
        /// RequireSsl starts false here, whereas IdentityServer3 defaults it to true. EventsOptions
        /// and AuthenticationOptions also start null here instead of holding new instances.
        /// </summary>
        public bool RequireSsl { get; set; }
        public AuthenticationOptions AuthenticationOptions { get; set; }
    }

    public class EventsOptions
    {
        public bool RaiseErrorEvents { get; set; }
        public bool RaiseFailureEvents { get; set; }
    }

    public class AuthenticationOptions
    {
        public IList<LoginPageLink> LoginPageLinks { get; set; } = new List<LoginPageLink>();
    }

    public class LoginPageLink
    {
        public string Text { get; set; }
        public string Type { get; set; }
        public string Href { get; set; }
    }

    public class DefaultViewServiceOptions
    {
        public ICollection<string> Stylesheets { get; } = new List<string>();
    }

    public class Registration<T> where T : class
    {
        public Registration(Func<IDependencyResolver, T> factory)
        {
            Factory = factory;
        }

        public Func<IDependencyResolver, T> Factory { get; }
    }

    public class IdentityServerServiceFactory
    {
        public Registration<IClientStore> ClientStore { get; set; }
        public Registration<IScopeStore> ScopeStore { get; set; }
        public Registration<IConsentStore> ConsentStore { get; set; }
        public Registration<IUserService> UserService { get; set; }
        public Registration<ICorsPolicyService> CorsPolicyService { get; set; }
        public Registration<IRedirectUriValidator> RedirectUriValidator { get; set; }
        public DefaultViewServiceOptions ViewServiceOptions { get; private set; }

        public void ConfigureDefaultViewService(DefaultViewServiceOptions options)
        {
            ViewServiceOptions = options;
        }
    }
}
