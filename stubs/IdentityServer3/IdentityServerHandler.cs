// Stand-in for IdentityServer3's web endpoints: each request makes the services it needs from the factory's registrations and disposes them after.
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.IO;
using System.Linq;
using System.Net;
using System.Text;
using System.Threading.Tasks;
using IdentityServer3.Core.Configuration;
using IdentityServer3.Core.Models;
using Newtonsoft.Json;

namespace IdentityServer3.Core
{
    internal sealed class IdentityServerHandler
    {
        private readonly IdentityServerOptions _options;

        public IdentityServerHandler(IdentityServerOptions options)
        {
            _options = options;
        }

        public async Task Invoke(HttpListenerContext context)
        {
            var services = new List<object>();
            T Create<T>(Registration<T> registration) where T : class
            {
                // IdentityServer3 hands registration factories its dependency resolver; this stub
                // passes null.
                var service = registration.Factory(null);
                services.Add(service);
                return service;
            }

            var request = context.Request;
            var route = request.HttpMethod + " " + request.Url.AbsolutePath;
            var query = request.QueryString;
            try
            {
                var origin = request.Headers["Origin"];
                if (origin != null && await Create(_options.Factory.CorsPolicyService).IsOriginAllowedAsync(origin))
                {
                    context.Response.AddHeader("Access-Control-Allow-Origin", origin);
                }

                if (route == "GET /login")
                {
                    await Write(context, 200, "text/html", LoginPage(null));
                }
                else if (route == "POST /login")
                {
                    var form = await ReadForm(request);
                    var userService = Create(_options.Factory.UserService);
                    var login = new LocalAuthenticationContext { UserName = form["username"], Password = form["password"] };
                    // After a successful login IdentityServer3 signs the user in with a cookie and
                    // redirects; this stub answers with the issued profile claims as JSON.
                    await userService.AuthenticateLocalAsync(login);
                    if (login.AuthenticateResult == null || login.AuthenticateResult.IsError)
                    {
                        await Write(context, 200, "text/html", LoginPage(login.AuthenticateResult?.ErrorMessage ?? "Invalid username or password"));
                        return;
                    }
                    var profile = new ProfileDataRequestContext { Subject = login.AuthenticateResult.User, AllClaimsRequested = true };
                    await userService.GetProfileDataAsync(profile);
                    await WriteJson(context, 200, profile.IssuedClaims.Select(c => new { type = c.Type, value = c.Value }));
                }
                else if (route == "GET /connect/authorize")
                {
                    // IdentityServer3 answers authorize requests with redirects and its own login,
                    // consent and error pages; this stub replies with plain-text errors or a JSON
                    // summary instead.
                    var client = await Create(_options.Factory.ClientStore).FindClientByIdAsync(query["client_id"]);
                    if (client == null || !client.Enabled)
                    {
                        await Write(context, 400, "text/plain", "Unknown client or not enabled: " + query["client_id"]);
                        return;
                    }
                    if (!await Create(_options.Factory.RedirectUriValidator).IsRedirectUriValidAsync(query["redirect_uri"], client))
                    {
                        await Write(context, 400, "text/plain", "Invalid redirect_uri: " + query["redirect_uri"]);
                        return;
                    }
                    var requested = ScopeNames(query["scope"]);
                    var scopes = await Create(_options.Factory.ScopeStore).FindScopesAsync(requested);
                    var consentRequired = client.RequireConsent;
                    if (consentRequired && query["sub"] != null)
                    {
                        var consent = await Create(_options.Factory.ConsentStore).LoadAsync(query["sub"], client.ClientId);
                        consentRequired = consent == null || requested.Except(consent.Scopes).Any();
                    }
                    await WriteJson(context, 200, new { client, redirect_uri = query["redirect_uri"], scopes, consent_required = consentRequired });
                }
                else if (route == "POST /consent")
                {
                    var form = await ReadForm(request);
                    var scopes = ScopeNames(form["scope"]);
                    await Create(_options.Factory.ConsentStore).UpdateAsync(new Consent { Subject = form["sub"], ClientId = form["client_id"], Scopes = scopes });
                    await WriteJson(context, 200, new { sub = form["sub"], client_id = form["client_id"], scopes });
                }
                else if (route == "GET /connect/endsession")
                {
                    var client = await Create(_options.Factory.ClientStore).FindClientByIdAsync(query["client_id"]);
                    var valid = client != null && client.Enabled && await Create(_options.Factory.RedirectUriValidator).IsPostLogoutRedirectUriValidAsync(query["post_logout_redirect_uri"], client);
                    await WriteJson(context, valid ? 200 : 400, new { post_logout_redirect_uri = query["post_logout_redirect_uri"], valid });
                }
                else if (route == "GET /.well-known/openid-configuration")
                {
                    var scopes = await Create(_options.Factory.ScopeStore).GetScopesAsync(true);
                    // IdentityServer3's discovery document also lists the issuer, endpoints and
                    // other metadata; this stub returns only scopes_supported.
                    await WriteJson(context, 200, new { scopes_supported = scopes.Select(x => x.Name) });
                }
                else
                {
                    await Write(context, 404, "text/plain", "Not found: " + route);
                }
            }
            catch (Exception e)
            {
                Serilog.Log.Error(e, "Request {Route} failed", route);
                await Write(context, 500, "text/plain", e.Message);
            }
            finally
            {
                foreach (var service in services.OfType<IDisposable>()) service.Dispose();
                context.Response.Close();
            }
        }

        private string LoginPage(string error)
        {
            var html = new StringBuilder("<!DOCTYPE html><html><head><meta charset=\"utf-8\"><title>" + Encode(_options.SiteName) + "</title>");
            foreach (var stylesheet in _options.Factory.ViewServiceOptions?.Stylesheets ?? new string[0])
            {
                html.Append("<link rel=\"stylesheet\" href=\"" + Encode(stylesheet.Replace("~/", "/")) + "\">");
            }
            html.Append("</head><body><h1>" + Encode(_options.SiteName) + "</h1>");
            if (error != null) html.Append("<p class=\"error\">" + Encode(error) + "</p>");
            html.Append("<form method=\"post\" action=\"/login\"><input name=\"username\"><input type=\"password\" name=\"password\"><button type=\"submit\">Login</button></form>");
            foreach (var link in _options.AuthenticationOptions?.LoginPageLinks ?? new LoginPageLink[0])
            {
                html.Append("<a class=\"" + Encode(link.Type) + "\" href=\"" + Encode(link.Href) + "\">" + Encode(link.Text) + "</a>");
            }
            return html.Append("</body></html>").ToString();
        }

        private static string Encode(string text) => WebUtility.HtmlEncode(text);

        private static string[] ScopeNames(string scope) => (scope ?? "").Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);

        private static async Task<NameValueCollection> ReadForm(HttpListenerRequest request)
        {
            var form = new NameValueCollection();
            using (var reader = new StreamReader(request.InputStream, Encoding.UTF8))
            {
                foreach (var field in (await reader.ReadToEndAsync()).Split(new[] { '&' }, StringSplitOptions.RemoveEmptyEntries))
                {
                    var parts = field.Split(new[] { '=' }, 2);
                    form.Add(WebUtility.UrlDecode(parts[0]), parts.Length == 2 ? WebUtility.UrlDecode(parts[1]) : "");
                }
            }
            return form;
        }

        private static Task WriteJson(HttpListenerContext context, int status, object body) => Write(context, status, "application/json", JsonConvert.SerializeObject(body));

        private static async Task Write(HttpListenerContext context, int status, string contentType, string body)
        {
            var bytes = Encoding.UTF8.GetBytes(body);
            context.Response.StatusCode = status;
            context.Response.ContentType = contentType + "; charset=utf-8";
            context.Response.ContentLength64 = bytes.Length;
            await context.Response.OutputStream.WriteAsync(bytes, 0, bytes.Length);
        }
    }
}
