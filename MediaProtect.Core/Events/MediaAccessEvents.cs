using System;
using MediaProtect.Core.Events.EventArgs;
using MediaProtect.Core.Helpers;

namespace MediaProtect.Core.Events
{
    /// <summary>
    /// MediaProtect custom event
    /// </summary>
    public class MediaAccessEvents
    {
        /// <summary>
        /// Delegates for the events
        /// </summary>
        /// <param name="sender">The sender of the event.</param>
        /// <param name="e">The <see cref="MediaProtectionEventArgs"/> instance containing the event data.</param>
        public delegate void MediaItemProtectedEventHandler(object sender, MediaProtectionEventArgs e);
        /// <summary>
        /// Delegates for the events
        /// </summary>
        /// <param name="sender">The sender of the event.</param>
        /// <param name="e">The <see cref="MediaProtectionEventArgs"/> instance containing the event data.</param>
        public delegate void MediaItemProtectionRemovedEventHandler(object sender, MediaProtectionEventArgs e);

        #region Constructor
        /// <summary>
        /// Initializes a new instance of the <see cref="MediaAccessEvents"/> class.
        /// </summary>
        public MediaAccessEvents()
        {
        }
        #endregion

        /// <summary>
        /// The MediaItemProtected event.
        /// </summary>
        public static event MediaItemProtectedEventHandler MediaItemProtected;

        /// <summary>
        /// The MediaItemProtectionRemoved event.
        /// </summary>
        public static event MediaItemProtectionRemovedEventHandler MediaItemProtectionRemoved;

        /// <summary>
        /// Triggers the MediaItemProtectedEventHandler event.
        /// </summary>
        /// <param name="mediaId">Integer which contains the NodeId of the media item</param>
        /// <param name="path">String which contains the path to the file</param>
        public void RaiseMediaItemProtected(int mediaId, string path)
        {
            // The events are static, so every instance raises to the same subscribers. With no
            // subscribers the event is null, so nothing is built or raised.
            if (MediaItemProtected != null)
            {
                try
                {
                    // Handlers run one after another on the calling thread. If one throws, the
                    // handlers after it are skipped, and the error is logged instead of reaching
                    // the caller.
                    MediaItemProtected(this, new MediaProtectionEventArgs(mediaId, path));
                }
                catch (Exception e)
                {
                    LogHelper.LogError<MediaAccessEvents>("RaiseMediaItemProtected: Errors occured while triggering the MediaItemProtected event!", e);
                }
            }
        }

        /// <summary>
        /// Triggers the MediaItemProtectionRemovedEventHandler event.
        /// </summary>
        /// <param name="mediaId">Integer which contains the NodeId of the media item</param>
        /// <param name="path">String which contains the path to the file</param>
        public void RaiseMediaItemRemovedProtection(int mediaId, string path)
        {
            if (MediaItemProtectionRemoved != null)
            {
                try
                {
                    // As with the protected event, an exception from any handler is only logged,
                    // so removing protection is never undone by a failing subscriber.
                    MediaItemProtectionRemoved(this, new MediaProtectionEventArgs(mediaId, path));
                }
                catch (Exception e)
                {
                    LogHelper.LogError<MediaAccessEvents>(@"RaiseMediaItemRemovedProtection: Errors occured while triggering the MediaItemProtectionRemoved event!", e);
                }
            }
        }
    }
}
