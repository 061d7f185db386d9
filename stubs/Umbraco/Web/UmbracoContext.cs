// Stand-in for Umbraco 7's UmbracoContext and the helpers built on it. One context serves the
// application; whatever depends on the request reads HttpContext.Current when it is asked.
using System.Collections.Generic;
using System.Linq;
using System.Web;
using Umbraco.Core;
using Umbraco.Core.Configuration;
using Umbraco.Core.Models;
using Umbraco.Web.Routing;
using Umbraco.Web.Security;

namespace Umbraco.Web
{
    public class UmbracoContext
    {
        internal UmbracoContext(ApplicationContext applicationContext)
        {
            Application = applicationContext;
            Security = new WebSecurity(null, applicationContext);
        }

        /// <summary>
        /// This stub keeps one context for the whole application, while Umbraco's Current belongs
        /// to the running request.
        /// </summary>
        public static UmbracoContext Current { get; internal set; }

        public ApplicationContext Application { get; private set; }

        public WebSecurity Security { get; private set; }

        /// <summary>
        /// Every argument except applicationContext is ignored in this stub. Umbraco builds the
        /// context from them, including its security for the given request.
        /// </summary>
        public static UmbracoContext EnsureContext(HttpContextBase httpContext, ApplicationContext applicationContext, WebSecurity webSecurity,
            IUmbracoSettingsSection umbracoSettings, IEnumerable<IUrlProvider> urlProviders, bool replaceContext)
        {
            if (Current == null || replaceContext)
            {
                Current = new UmbracoContext(applicationContext);
            }
            return Current;
        }
    }

    public class UmbracoHelper
    {
        private readonly UmbracoContext _umbracoContext;

        public UmbracoHelper(UmbracoContext umbracoContext)
        {
            _umbracoContext = umbracoContext;
        }

        /// <summary>True when a node on the path has public access.</summary>
        public bool IsProtected(string path)
        {
            return _umbracoContext.Application.Services.PublicAccessService.GetEntryForContent(path) != null;
        }

        /// <summary>The signed-in member's user name or one of its roles is in the nearest entry's rules.</summary>
        public bool MemberHasAccess(string path)
        {
            var entry = _umbracoContext.Application.Services.PublicAccessService.GetEntryForContent(path);
            if (entry == null)
            {
                return true;
            }
            var userName = new MembershipHelper(_umbracoContext).CurrentUserName;
            if (userName == null)
            {
                return false;
            }
            var roles = _umbracoContext.Application.Services.MemberService.GetAllRoles(userName).ToList();
            return entry.Rules.Any(r => r.RuleType == "MemberUsername" ? r.RuleValue == userName : roles.Contains(r.RuleValue));
        }

        /// <summary>"/" and the url names of the node and its ancestors, e.g. "/members/login-page/"; "#" for an unknown node.</summary>
        public string NiceUrl(int nodeId)
        {
            var entityService = _umbracoContext.Application.Services.EntityService;
            var node = nodeId == 0 ? null : entityService.Get(nodeId);
            if (node == null)
            {
                return "#";
            }
            // The url is built here from the entity names of every ancestor, lowercased with
            // spaces turned into hyphens. Umbraco's url providers use the published content's url
            // segments and settings such as hiding the top-level node.
            var names = node.Path.Split(',').Select(int.Parse).Where(id => id > 0).Select(id => entityService.Get(id).Name.ToLowerInvariant().Replace(' ', '-'));
            return "/" + string.Join("/", names) + "/";
        }

        public IPublishedContent TypedMedia(int id)
        {
            return _umbracoContext.Application.Services.MediaService.GetById(id) as IPublishedContent;
        }
    }
}

namespace Umbraco.Web.Security
{
    /// <summary>Back-office users sign in with this authentication type; members with any other.</summary>
    public class WebSecurity
    {
        public const string BackOfficeAuthenticationType = "UmbracoBackOffice";

        private readonly ApplicationContext _applicationContext;

        public WebSecurity(HttpContextBase httpContext, ApplicationContext applicationContext)
        {
            _applicationContext = applicationContext;
        }

        /// <summary>The signed-in back-office user, or null.</summary>
        public Core.Models.Membership.IUser CurrentUser
        {
            get
            {
                var identity = HttpContext.Current?.User?.Identity;
                return identity != null && identity.IsAuthenticated && identity.AuthenticationType == BackOfficeAuthenticationType
                    ? _applicationContext.Services.UserService.GetUser(identity.Name)
                    : null;
            }
        }
    }

    public class MembershipHelper
    {
        public MembershipHelper(UmbracoContext umbracoContext)
        {
        }

        /// <summary>The signed-in member's user name, or null.</summary>
        public string CurrentUserName
        {
            get
            {
                var identity = HttpContext.Current?.User?.Identity;
                return identity != null && identity.IsAuthenticated && identity.AuthenticationType != WebSecurity.BackOfficeAuthenticationType ? identity.Name : null;
            }
        }
    }
}

namespace Umbraco.Web.Routing
{
    public interface IUrlProvider
    {
    }

    public class UrlProviderResolver
    {
        public static UrlProviderResolver Current { get; } = new UrlProviderResolver();

        /// <summary>
        /// This list is empty in this stub, whereas Umbraco's resolver holds the registered url
        /// providers.
        /// </summary>
        public IEnumerable<IUrlProvider> Providers { get; } = new List<IUrlProvider>();
    }
}

namespace Umbraco.Core.Configuration
{
    public interface IUmbracoSettingsSection
    {
    }

    public class UmbracoConfig
    {
        public static UmbracoConfig For { get; } = new UmbracoConfig();

        public IUmbracoSettingsSection UmbracoSettings()
        {
            // This stub returns null, while Umbraco returns the umbracoSettings section from
            // configuration.
            return null;
        }
    }
}
