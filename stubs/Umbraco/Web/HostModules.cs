// Stand-ins for the Umbraco 7 site's sign-in and front end: HTTP Basic credentials of a back-office
// user or of a member sign the request in for ASP.NET; content pages are served at their urls.
using System;
using System.Linq;
using System.Security.Principal;
using System.Text;
using System.Web;
using Umbraco.Core;

namespace Umbraco.Web.Security
{
    /// <summary>
    /// Checks "Authorization: Basic" credentials against the back-office users, then the members;
    /// wrong credentials get 401.
    /// </summary>
    public class BasicAuthenticationModule : IHttpModule
    {
        public void Init(HttpApplication context)
        {
            context.AuthenticateRequest += (sender, e) =>
            {
                var application = (HttpApplication)sender;
                var header = application.Request.Headers["Authorization"];
                if (header == null || !header.StartsWith("Basic ", StringComparison.OrdinalIgnoreCase))
                {
                    if (application.Request.Path.Equals("/umbraco/index.html", StringComparison.OrdinalIgnoreCase))
                    {
                        // The back office page asks for credentials.
                        Challenge(application);
                    }
                    return;
                }
                var credentials = Encoding.UTF8.GetString(System.Convert.FromBase64String(header.Substring(6))).Split(new[] { ':' }, 2);
                var services = ApplicationContext.Current.Services;
                string authenticationType = null;
                if (services.UserService.ValidateUser(credentials[0], credentials[1]))
                {
                    authenticationType = WebSecurity.BackOfficeAuthenticationType;
                }
                else if (services.MemberService.ValidatePassword(credentials[0], credentials[1]))
                {
                    authenticationType = "UmbracoMember";
                }
                if (authenticationType == null)
                {
                    Challenge(application);
                    return;
                }
                application.Context.User = new GenericPrincipal(new GenericIdentity(credentials[0], authenticationType), new string[0]);
            };
        }

        private static void Challenge(HttpApplication application)
        {
            application.Response.StatusCode = 401;
            application.Response.AddHeader("WWW-Authenticate", "Basic realm=\"Umbraco\"");
            application.CompleteRequest();
        }

        public void Dispose()
        {
        }
    }
}

namespace Umbraco.Web.Routing
{
    /// <summary>Serves a content page at its url as a plain page with its name.</summary>
    public class ContentPageModule : IHttpModule
    {
        public void Init(HttpApplication context)
        {
            context.PostAuthorizeRequest += (sender, e) =>
            {
                var application = (HttpApplication)sender;
                var path = application.Request.Path;
                if (!path.EndsWith("/") || path == "/")
                {
                    return;
                }
                var helper = new UmbracoHelper(UmbracoContext.Current);
                var database = ApplicationContext.Current.DatabaseContext.Database;
                // Every document, published or not, is matched here by comparing its url, and the
                // page shows only its name. Umbraco's front end instead routes the url through the
                // published content cache to the page's template.
                var pages = database.Fetch<int>("SELECT id FROM umbracoNode WHERE nodeObjectType = @0", Constants.ObjectTypes.Document);
                var page = pages.FirstOrDefault(id => string.Equals(helper.NiceUrl(id), path, StringComparison.OrdinalIgnoreCase));
                if (page == 0)
                {
                    return;
                }
                var name = ApplicationContext.Current.Services.EntityService.Get(page).Name;
                application.Response.ContentType = "text/html";
                application.Response.Write("<!DOCTYPE html><html><head><title>" + HttpUtility.HtmlEncode(name) + "</title></head><body><h1>" + HttpUtility.HtmlEncode(name) + "</h1></body></html>");
                application.CompleteRequest();
            };
        }

        public void Dispose()
        {
        }
    }
}
