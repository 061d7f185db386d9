// Stand-in for Umbraco 7's back-office Web API base controller and plug-in controller attribute.
using System;
using System.Web.Http;
using Umbraco.Web.Security;

namespace Umbraco.Web.WebApi
{
    public abstract class UmbracoAuthorizedApiController : ApiController
    {
        public WebSecurity Security
        {
            get { return UmbracoContext.Current.Security; }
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
