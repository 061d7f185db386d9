// Stand-in for Umbraco 7's back-office Web API base controller and plug-in controller attribute.
using System;
using System.Web.Http;
using Umbraco.Web.Security;

namespace Umbraco.Web.WebApi
{
    /// <summary>Only a signed-in back-office user may call it.</summary>
    [UmbracoAuthorize]
    public abstract class UmbracoAuthorizedApiController : ApiController
    {
        public WebSecurity Security
        {
            get { return UmbracoContext.Current.Security; }
        }
    }
}

namespace Umbraco.Web.WebApi
{
    public class UmbracoAuthorizeAttribute : AuthorizeAttribute
    {
        protected override bool IsAuthorized(System.Web.Http.Controllers.HttpActionContext actionContext)
        {
            return UmbracoContext.Current.Security.CurrentUser != null;
        }
    }
}

namespace Umbraco.Web.Mvc
{
    /// <summary>The controller answers at umbraco/backoffice/{AreaName}/{controller}/{action}.</summary>
    [AttributeUsage(AttributeTargets.Class)]
    public class PluginControllerAttribute : Attribute
    {
        public PluginControllerAttribute(string areaName)
        {
            AreaName = areaName;
        }

        public string AreaName { get; private set; }
    }
}
