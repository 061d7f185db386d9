namespace MediaProtect.Core.Events.EventArgs
{
    /// <summary>
    /// Class which is representing a EventArgs for the MediaProtect Events
    /// </summary>
    public class MediaProtectionEventArgs
    {
        /// <summary>
        /// Initialize a new instance of this <see cref="MediaProtectionEventArgs"/> class. 
        /// </summary>
        /// <param name="mediaId">The Id of the media item</param>
        /// <param name="path">The path of the media item</param>
        public MediaProtectionEventArgs(int mediaId, string path)
        {
            // Both values are set only here; the private setters keep a handler from changing the
            // id or path that later handlers see.
            this.MediaId = mediaId;
            this.Path = path;
        }

        /// <summary>
        /// Gets or sets the Id of the media item
        /// </summary>
        public int MediaId { get; private set; }

        /// <summary>
        /// Gets or sets the path of the media item
        /// </summary>
        public string Path { get; private set; }
    }
}
