using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Web;
using MediaProtect.Configuration;
using MediaProtect.Helpers;
using MediaProtect.HttpModules;

namespace MediaProtect.Modules
{
    /// <summary>
    /// Protects the files of the media folder: once the member is known, each request under the
    /// media folder is validated and offered to the request handlers; a refused request is
    /// redirected, an allowed one is served and then reported to the handlers.
    /// </summary>
    public class MediaProtectModule : IHttpModule
    {
        private const string RequestedItemKey = "MediaProtect.Requested";

        private static readonly object Locker = new object();
        private static List<IRequestHandler> _requestHandlers;

        /// <summary>
        /// Gets the request handlers of the loaded assemblies, created once
        /// </summary>
        private static List<IRequestHandler> RequestHandlers
        {
            get
            {
                lock (Locker)
                {
                    if (_requestHandlers == null)
                    {
                        _requestHandlers = AppDomain.CurrentDomain.GetAssemblies()
                            .SelectMany(a => a.GetTypes())
                            .Where(t => typeof(IRequestHandler).IsAssignableFrom(t) && t.IsClass && !t.IsAbstract)
                            .Select(t => (IRequestHandler)Activator.CreateInstance(t))
                            .ToList();
                    }
                    return _requestHandlers;
                }
            }
        }

        public void Init(HttpApplication context)
        {
            context.PostAuthenticateRequest += this.OnPostAuthenticateRequest;
            context.EndRequest += this.OnEndRequest;
        }

        public void Dispose()
        {
        }

        private void OnPostAuthenticateRequest(object sender, EventArgs e)
        {
            var application = (HttpApplication)sender;
            var path = application.Request.Path;
            if (!UrlHelper.IsMediaPath(path, Config.MediaFolder))
            {
                return;
            }
            var result = ValidationHelper.Validate(path);
            foreach (var handler in RequestHandlers)
            {
                if (!result.HasAccess)
                {
                    break;
                }
                var handlerResult = handler.Requesting(path);
                if (!handlerResult.HasAccess)
                {
                    result.HasAccess = false;
                    result.RedirectPage = handlerResult.RedirectPage;
                }
            }
            if (!result.HasAccess)
            {
                application.Response.Redirect(result.RedirectPage, false);
                application.CompleteRequest();
                return;
            }
            application.Context.Items[RequestedItemKey] = result;
        }

        /// <summary>
        /// Tells the handlers that an allowed media file was served
        /// </summary>
        private void OnEndRequest(object sender, EventArgs e)
        {
            var application = (HttpApplication)sender;
            var result = application.Context.Items[RequestedItemKey] as ValidationResult;
            if (result == null || application.Response.StatusCode != (int)HttpStatusCode.OK)
            {
                return;
            }
            var path = application.Request.Path;
            var mediaId = Helpers.Convert.FilenameToNodeId(path);
            foreach (var handler in RequestHandlers)
            {
                handler.Requested(mediaId, path, result.IsProtected);
            }
        }
    }
}
