/*
 * Holds two static events shared by every Request instance. Requesting lets subscribers refuse a
 * path and name a redirect page; its outcome comes back as a ValidationResult, together with
 * whether the path is Umbraco media and whether it is protected. Requested tells subscribers which
 * media id and path were handled and whether the file was protected. Both events are raised with
 * HttpContext.Current as sender, which handlers such as ImageGenHandling and LogHandler cast back.
 */
using MediaProtect.Access;
using MediaProtect.HttpModules;
using MediaProtect.Library.EventArgs;

namespace MediaProtect.Library
{
    public class Request : IRequestHandler
    {
        public delegate void FileRequestingEventHandler(object sender, FileRequestingEventArgs e);
        public delegate void FileRequestedEventHandler(object sender, FileRequestedEventArgs e);

        /// <summary>
        /// These are the backing delegates for the two events. Null means there is no subscriber,
        /// and both Requesting and Requested then skip raising.
        /// </summary>
        private static FileRequestingEventHandler RequestingHandler;
        private static FileRequestedEventHandler RequestedHandler;

        /// <summary>
        /// Raised, when a media file is requestet
        /// </summary>
        public static event FileRequestingEventHandler FileRequesting
        {
            add
            {
                // Lock-free add: the value is combined with the delegate last read, and the result
                // is stored only if the field still holds that delegate. If another thread changed
                // the field meanwhile, CompareExchange returns the newer delegate and the loop
                // retries with it, so no concurrent subscription is lost.
                FileRequestingEventHandler handler = RequestingHandler;
                FileRequestingEventHandler comparand;
                do
                {
                    comparand = handler;
                    var newHandler = (FileRequestingEventHandler) System.Delegate.Combine(comparand, value);
                    handler =
                        System.Threading.Interlocked
                            .CompareExchange(ref RequestingHandler, newHandler, comparand);
                } while (handler != comparand);
            }
            remove
            {
                var handler = RequestingHandler;
                FileRequestingEventHandler comparand;
                do
                {
                    comparand = handler;
                    // Removing the last subscriber gives null, which returns the event to its
                    // unsubscribed state.
                    var newHandler = (FileRequestingEventHandler) System.Delegate.Remove(comparand, value);
                    handler =
                        System.Threading.Interlocked
                            .CompareExchange(ref RequestingHandler, newHandler, comparand);
                } while (handler != comparand);
            }
        }

        /// <summary>
        /// Raised, when a media file is requestet
        /// </summary>
        public static event FileRequestedEventHandler FileRequested
        {
            add
            {
                // Uses the same retry loop as FileRequesting, applied to RequestedHandler.
                var handler = RequestedHandler;
                FileRequestedEventHandler comparand;
                do
                {
                    comparand = handler;
                    var newHandler = (FileRequestedEventHandler) System.Delegate.Combine(comparand, value);
                    handler =
                        System.Threading.Interlocked
                            .CompareExchange(ref RequestedHandler, newHandler, comparand);
                } while (handler != comparand);
            }
            remove
            {
                var handler = RequestedHandler;
                FileRequestedEventHandler comparand;
                do
                {
                    comparand = handler;
                    var newHandler = (FileRequestedEventHandler) System.Delegate.Remove(comparand, value);
                    handler =
                        System.Threading.Interlocked
                            .CompareExchange(ref RequestedHandler, newHandler, comparand);
                } while (handler != comparand);
            }
        }

        /// <summary>
        /// Raises the Requesting event
        /// </summary>
        public ValidationResult Requesting(string path)
        {
            // Without subscribers nobody refuses the file, so access stays granted.
            var result = new ValidationResult { HasAccess = true };

            if (RequestingHandler != null)
            {
                var e = new FileRequestingEventArgs(path);
                // All subscribers get the same args in subscription order, so a later one sees an
                // earlier one's Cancel and RedirectPage.
                RequestingHandler(System.Web.HttpContext.Current, e);
                result.HasAccess = !e.Cancel;
                // RedirectPage is copied even when access stays granted.
                result.RedirectPage = e.RedirectPage;
            }

            result.IsUmbracoMedia = MediaProtect.Helpers.UrlHelper.IsMediaPath(path, MediaProtect.Configuration.Config.MediaFolder);
            // The short-circuit means protection is looked up only for paths inside the configured
            // media folder; other paths are reported as not protected.
            result.IsProtected = result.IsUmbracoMedia && MediaAccess.IsProtected(path);

            return result;
        }

        /// <summary>
        /// Raises the Requested event
        /// </summary>
        public void Requested(int mediaId, string path, bool isProtected)
        {
            if (RequestedHandler != null)
            {
                var e = new FileRequestedEventArgs(mediaId, path, isProtected);
                RequestedHandler(System.Web.HttpContext.Current, e);
            }
        }
    }
}
