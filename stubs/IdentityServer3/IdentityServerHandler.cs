// Stand-in for IdentityServer3's web endpoints: each request makes the services it needs from the factory's registrations and disposes them after.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Text;
using System.Threading.Tasks;
using System.Web;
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
                var service = registration.Factory(null);
                services.Add(service);
                return service;
            }

            var request = context.Request;
            var route = request.HttpMethod + " " + request.Url.AbsolutePath;
            try
            {
                if (route == "GET /login")
                {
                    await Write(context, 200, "text/html", LoginPage(null));
                }
                else if (route == "POST /login")
                {
                    var form = await ReadForm(request);
                    var userService = Create(_options.Factory.UserService);
                    var login = new LocalAuthenticationContext { UserName = form["username"], Password = form["password"] };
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

        private static string Encode(string text) => HttpUtility.HtmlEncode(text);

        private static async Task<System.Collections.Specialized.NameValueCollection> ReadForm(HttpListenerRequest request)
        {
            using (var reader = new StreamReader(request.InputStream, Encoding.UTF8))
            {
                return HttpUtility.ParseQueryString(await reader.ReadToEndAsync());
            }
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
