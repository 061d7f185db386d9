namespace MediaProtect.Library.EventArgs
{
    /// <summary>
    /// Provides data for the <see cref="Request.FileRequesting"/> event.
    /// </summary>
    public class FileRequestingEventArgs : System.ComponentModel.CancelEventArgs
    {
        public FileRequestingEventArgs(string path)
        {
            Path = path;
            // Outside the media folder no node id can be derived, so MediaId stays 0.
            if (MediaProtect.Helpers.UrlHelper.IsMediaPath(path, MediaProtect.Configuration.Config.MediaFolder))
            {
                MediaId = MediaProtect.Helpers.Convert.FilenameToNodeId(path);
            }
        }

        /// <summary>
        /// Gets the node id of the requested media file.
        /// </summary>
        public int MediaId { get; private set; }

        /// <summary>
        /// Gets the path of the requested media file.
        /// </summary>
        public string Path { get; private set; }

        /// <summary>
        /// Gets or sets the redirect url when the request is blocked.
        /// </summary>
        public string RedirectPage { get; set; }
    }

}
