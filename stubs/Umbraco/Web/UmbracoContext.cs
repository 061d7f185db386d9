// Stand-in for Umbraco 7's UmbracoContext and the helpers built on it. One context serves the
// application; whatever depends on the request reads HttpContext.Current when it is asked.
using System.Collections.Generic;
using System.Web;
using Umbraco.Core;
using Umbraco.Core.Configuration;
using Umbraco.Web.Routing;
using Umbraco.Web.Security;

namespace Umbraco.Web
{
    public class UmbracoContext
    {
        internal UmbracoContext(ApplicationContext applicationContext)
        {
            Application = applicationContext;
        }

        public static UmbracoContext Current { get; internal set; }

        public ApplicationContext Application { get; private set; }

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
    }
}

namespace Umbraco.Web.Security
{
    public class WebSecurity
    {
        public WebSecurity(HttpContextBase httpContext, ApplicationContext applicationContext)
        {
        }
    }

    public class MembershipHelper
    {
        public MembershipHelper(UmbracoContext umbracoContext)
        {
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
            return null;
        }
    }
}
