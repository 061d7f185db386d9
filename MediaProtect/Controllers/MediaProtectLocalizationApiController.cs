/*
 * Serves the backoffice the MediaProtect text resources through ResourceHelper.Current.GetAll,
 * either for the signed-in user's language or for an explicitly given locale.
 */
using MediaProtect.Resources.Helpers;
using MediaProtect.Resources.Model;
using Umbraco.Web.Mvc;
using Umbraco.Web.WebApi;

namespace MediaProtect.Controllers
{
    [PluginController("MediaProtect")]
    public class MediaProtectLocalizationApiController : UmbracoAuthorizedApiController
    {

        [System.Web.Http.HttpGet]
        public ResourceModel Initialize()
        {
            return ResourceHelper.Current.GetAll(Security.CurrentUser.Language);
        }

        [System.Web.Http.HttpGet]
        public ResourceModel Initialize(string locale)
        {
            return ResourceHelper.Current.GetAll(locale);
        }

    }
}
