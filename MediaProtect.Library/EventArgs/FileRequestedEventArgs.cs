namespace MediaProtect.Library.EventArgs
{
    /// <summary>
    /// Provides data for the <see cref="Request.FileRequested"/> event.
    /// </summary>
    public class FileRequestedEventArgs
    {
        /// <summary>
        /// Immutable snapshot: properties have private setters so handlers cannot alter what later
        /// handlers read.
        /// </summary>
        public FileRequestedEventArgs(int mediaId, string path, bool isProtected)
        {
            MediaId = mediaId;
            Path = path;
            Protected = isProtected;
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
        /// Gets a value indicating whether the media file is protected.
        /// </summary>
        public bool Protected { get; private set; }
    }

}
