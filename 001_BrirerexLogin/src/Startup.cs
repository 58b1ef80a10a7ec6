/*
 * Starts the OWIN IdentityServer host. It sets up Serilog, runs the initial configuration feed,
 * then builds IdentityServerOptions from appSettings, a certificate file on disk, a service
 * factory and login page links. The factory replaces the client, scope and consent stores, the
 * user service, the CORS policy and the redirect URI validator with the Brirerex types, and it
 * adds stylesheets to the default view service. Which links appear on the login page is decided
 * once, at startup, from two boolean parameters of the Integrador system.
 */
using IdentityServer3.Core.Configuration;
using IdentityServer3.Core.Services.Default;
using Owin;
using System;
using System.Configuration;
using System.IO;
using System.Security.Cryptography.X509Certificates;
using System.Collections.Generic;
using Serilog;
using IdentityServer3.Core.Services;
using Brirerex.Login.Stores;
using Brirerex.Login.Services;

namespace Brirerex.Login
{
    public class Startup
    {
        public void Configuration(IAppBuilder app)
        {
            // Debug is the minimum level, so every level from Debug upward is written to the trace
            // output.
            Log.Logger = new LoggerConfiguration()
            .MinimumLevel.Debug()
            .WriteTo.Trace(outputTemplate: "{Timestamp:yyyy-MM-dd HH:mm:ss.fff zzz} [{Level}] {Message}{NewLine}{Exception}")
        .CreateLogger();
            // Runs before any option is built, so the seed step is complete before the stores and
            // the certificate are first used.
            Feed.CriarConfiguracaoInicial.Executar();

            var siteName = ConfigurationManager.AppSettings["identityServer.siteName"];

            var options = new IdentityServerOptions
            {
                SiteName = siteName,
                SigningCertificate = CarregarCertificado(),
                Factory = CriarIdentityFactory(),
                EventsOptions = new EventsOptions
                {
                    RaiseErrorEvents = true,
                    RaiseFailureEvents = true,
                },
                RequireSsl = false,
                AuthenticationOptions = DefinirOpcoesAutenticacao()
            };
            app.UseIdentityServer(options);
        }

        /// <summary>
        /// Each registration constructs a Brirerex implementation. The store registrations build
        /// their stores on a newly created DbContext rather than one shared across registrations.
        /// </summary>
        private IdentityServerServiceFactory CriarIdentityFactory()
        {
            var factory = new IdentityServerServiceFactory();
            var viewOptions = new DefaultViewServiceOptions();

            factory.ClientStore = new Registration<IClientStore>(resolver => new BrirerexClientStore());
            factory.ScopeStore = new Registration<IScopeStore>(resolver => new BrirerexScopeStore());
            factory.ConsentStore = new Registration<IConsentStore>(resolver => new BrirerexConsentStore());
            factory.UserService = new Registration<IUserService>(resolver => new BrirerexUserService());
            factory.CorsPolicyService = new Registration<ICorsPolicyService>(resolver => new BrirerexCorsPolicyService());
            factory.RedirectUriValidator = new Registration<IRedirectUriValidator>(resolver => new BrirerexRedirectUriValidator());
            factory.ConfigureDefaultViewService(ViewOptions(viewOptions));

            return factory;
        }

        /// <summary>
        /// Mutates and returns the same options object, adding the page stylesheets in the order
        /// they are listed.
        /// </summary>
        private static DefaultViewServiceOptions ViewOptions(DefaultViewServiceOptions viewOptions)
        {
            viewOptions.Stylesheets.Add("~/assets/global/plugins/font-awesome/css/font-awesome.min.css");
            viewOptions.Stylesheets.Add("~/assets/global/plugins/bootstrap/css/bootstrap.min.css");
            viewOptions.Stylesheets.Add("~/assets/global/css/components.css");
            viewOptions.Stylesheets.Add("~/assets/admin/pages/css/login3.css");

            return viewOptions;
        }

        /// <summary>
        /// The file path is BaseDirectory, then bin, then Config, then the
        /// identityServer.certificate setting. For example, a base directory of C:\site and a
        /// setting of login.pfx resolve to C:\site\bin\Config\login.pfx, which is opened with
        /// identityServer.certificatePassword.
        /// </summary>
        private static X509Certificate2 CarregarCertificado()
        {
            return new X509Certificate2(
                        Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "bin", "Config", ConfigurationManager.AppSettings["identityServer.certificate"]),
                        ConfigurationManager.AppSettings["identityServer.certificatePassword"]);
        }

        /// <summary>
        /// The forget-password link is shown when either parameter is true, and the create-account
        /// link only when usuarios.externo.ativo is true. For example, redefinirSenha false and
        /// externo true yields forget-password, then create-account. Both true yields the same two
        /// links, with forget-password listed once.
        /// </summary>
        private static AuthenticationOptions DefinirOpcoesAutenticacao()
        {
            List<LoginPageLink> links = new List<LoginPageLink>();

            LoginPageLink resetPassLink = new LoginPageLink
            {
                Text = "Esqueceu sua senha?",
                Type = "forget-password",
                Href = "/usuarios/resetPassword.html"
            };

            Parametros.Domain.Services.ObterParametroService obterParametroService =
                new Parametros.Domain.Services.ObterParametroService(
                    new Parametros.Dal.ParametrosUnitOfWork()
                );

            // VerificarExistencia is evaluated first, and the && short-circuits, so Executar reads
            // a parameter only when it exists. A missing parameter counts as false.
            if (obterParametroService
                .VerificarExistencia(Util.Domain.Enums.Sistema.Integrador, "usuarios.redefinirSenha.ativo") &&
                obterParametroService.Executar<bool>(Util.Domain.Enums.Sistema.Integrador, "usuarios.redefinirSenha.ativo"))
            {
                links.Add(resetPassLink);
            }

            if (obterParametroService
                .VerificarExistencia(Util.Domain.Enums.Sistema.Integrador, "usuarios.externo.ativo") &&
                obterParametroService.Executar<bool>(Util.Domain.Enums.Sistema.Integrador, "usuarios.externo.ativo"))
            {

                // Avoids a duplicate forget-password link when the reset parameter has already
                // added it.
                if (!links.Exists(x => x.Type == "forget-password"))
                {
                    links.Add(resetPassLink);
                }

                links.Add(new LoginPageLink
                {
                    Text = "Não tem uma conta?",
                    Type = "create-account",
                    Href = "/usuarios/signup.html"
                });
            }

            return new AuthenticationOptions
            {
                LoginPageLinks = links.ToArray()
            };
        }
    }
}
