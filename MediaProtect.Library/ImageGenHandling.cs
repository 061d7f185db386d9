/*
 * Subscribes at application start to Request.FileRequesting and checks requests under
 * /media/system/px/ (case-insensitive) that carry an upload query value. That value, with a
 * leading slash ensured, goes through ValidationHelper.Validate. A denial cancels the request and
 * passes on its redirect page.
 */
using MediaProtect.Library.EventArgs;
using Umbraco.Core;

namespace MediaProtect.Library
{
    public class ImageGenHandling : ApplicationEventHandler
    {
        protected override void ApplicationStarted(Umbraco.Core.UmbracoApplicationBase umbracoApplication, ApplicationContext applicationContext)
        {
            Request.FileRequesting += FileRequesting;
        }

        private void FileRequesting(object sender, FileRequestingEventArgs fileRequestingEventArgs)
        {
            var httpContext = sender as System.Web.HttpContext;

            // A request already refused by an earlier subscriber stays refused, because this
            // handler never clears Cancel.
            if (fileRequestingEventArgs.Cancel) return;
            if (!fileRequestingEventArgs.Path.StartsWith("/media/system/px/", System.StringComparison.CurrentCultureIgnoreCase)) return;

           var querystring = httpContext.Request.QueryString;
           // Without an upload value the request is left as it came.
           if (!string.IsNullOrEmpty(querystring["upload"]))
           {
              var result = MediaProtect.Helpers.ValidationHelper.Validate(MediaProtect.Helpers.UrlHelper.EnsureFirstSlash(querystring["upload"]));
                  fileRequestingEventArgs.Cancel = !result.HasAccess;
                  if (fileRequestingEventArgs.Cancel)
                  {
                      fileRequestingEventArgs.RedirectPage = result.RedirectPage;
                  }
              
           }
        }
    }
}
