using System.Web;
using Umbraco.Core;
using Umbraco.Core.Persistence;
using Umbraco.Core.Services;
using Umbraco.Web;
using Umbraco.Web.Routing;
using Umbraco.Web.Security;

namespace MediaProtect.Core.Helpers
{
    /// <summary>
    /// Helper class to work with the different Umbraco based objects
    /// </summary>
    public static class ContextHelper
    {
        /// <summary>
        /// The context locker
        /// </summary>
        private static readonly object ContextLocker = new object();

        /// <summary>
        /// Gets an umbraco context
        /// </summary>
        /// <value>
        /// The umbraco context
        /// </value>
        public static UmbracoContext EnsuredContext()
        {
            // When a request already has a context it is reused, so every helper in that request
            // shares one context.
            if (UmbracoContext.Current != null)
            {
                return UmbracoContext.Current;
            }

            // This path is for code running outside normal request routing. It still needs
            // HttpContext.Current, so it can only work while a web request is active.
            var httpContext = new HttpContextWrapper(HttpContext.Current);
            return UmbracoContext.EnsureContext(
               httpContext,
               ApplicationContext.Current,
               new WebSecurity(httpContext, ApplicationContext.Current),
               Umbraco.Core.Configuration.UmbracoConfig.For.UmbracoSettings(),
               UrlProviderResolver.Current.Providers,
               false);
        }

        /// <summary>
        /// Gets an UmbracoHelper class
        /// </summary>
        /// <value>
        /// The UmbracoHelper class
        /// </value>
        public static UmbracoHelper UmbracoHelper
        {
            get
            {
                // A new helper is built on every read, so callers that need it more than once
                // should keep their own reference.
                return new UmbracoHelper(EnsuredContext());
            }
        }

        /// <summary>
        /// Gets the current database.
        /// </summary>
        /// <value>
        /// The database.
        /// </value>
        public static UmbracoDatabase DataBase
        {
            get
            {
                // The lock covers only the lookup of the database from the context, not any use of
                // the returned database object.
                lock (ContextLocker)
                {
                    return EnsuredContext().Application.DatabaseContext.Database;
                }
            }
        }

        /// <summary>
        /// Gets the services.
        /// </summary>
        /// <value>
        /// The services.
        /// </value>
        public static ServiceContext Services
        {
            get
            {
                lock (ContextLocker)
                {
                    return EnsuredContext().Application.Services;
                }
            }
        }

        /// <summary>
        /// Gets the member ship helper.
        /// </summary>
        /// <value>
        /// The member ship helper.
        /// </value>
        public static MembershipHelper MemberShipHelper
        {
            get
            {
                return new MembershipHelper(EnsuredContext());
            }
        }
    }
}
