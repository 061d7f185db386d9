/*
 * Hooks Request.FileRequested at application start and writes one entry per file through
 * Logging.Add, with the current user name, REMOTE_ADDR and local time. No entry is written when
 * logging is off, when the file is public and public logging is off, when there is no HttpContext,
 * when the request carries a MediaProtect-NoLogging header, or when the file name ends in
 * _DONOTLOG.
 */
using MediaProtect.Library.EventArgs;
using MediaProtect.TypeExtensions;
using Umbraco.Core;
using Umbraco.Core.Logging;
using Umbraco.Web;


namespace MediaProtect.Library
{
    public class LogHandler : ApplicationEventHandler
    {
        protected override void ApplicationStarted(UmbracoApplicationBase umbracoApplication, ApplicationContext applicationContext)
        {
            Request.FileRequested += FileRequested;
        }

        private void FileRequested(object sender, FileRequestedEventArgs fileRequestedEventArgs)
        {
            try
            {
                if (!MediaProtect.Configuration.Config.EnableLogging) return;

                // only log non public media files 
                if (!fileRequestedEventArgs.Protected && !MediaProtect.Configuration.Config.LogPublicMedia)
                    return;

                var httpContext = sender as System.Web.HttpContext;

                if (httpContext == null) return;
                if (Skip(httpContext)) return;
                // Example: for /media/1234/report_donotlog.pdf the name without extension is
                // report_donotlog, which ends in _DONOTLOG when case is ignored, so it is not
                // logged.
                if (Skip(httpContext.Request.RawPath())) return;

                Logging.Add(fileRequestedEventArgs.MediaId, httpContext.Request.RawUrl, fileRequestedEventArgs.Protected, Library.GetCurrentUserName(), httpContext.Request.ServerVariables["REMOTE_ADDR"], System.DateTime.Now);
            }
            catch (System.Exception ex)
            {
                // Any failure while logging is recorded here instead of propagating out of the
                // event.
                MediaProtect.Core.Helpers.LogHelper.LogError<LogHandler>("Fehler im Handler der Library (Request->FileRequested)", ex);
            }
        }

        private bool Skip(System.Web.HttpContext httpContext)
        {
            return httpContext.Request.Headers["MediaProtect-NoLogging"] != null;
        }

        private bool Skip(string path)
        {
            return System.IO.Path.GetFileNameWithoutExtension(path).EndsWith("_DONOTLOG", System.StringComparison.CurrentCultureIgnoreCase);
        }

    }
}
