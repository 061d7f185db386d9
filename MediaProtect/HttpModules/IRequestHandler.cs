namespace MediaProtect.HttpModules
{
    /// <summary>
    /// A handler that the MediaProtect module asks before a media file is served, and tells after
    /// </summary>
    public interface IRequestHandler
    {
        /// <summary>
        /// Called before a media file is served; a result without access refuses it
        /// </summary>
        /// <param name="path">The requested path</param>
        ValidationResult Requesting(string path);

        /// <summary>
        /// Called after a media file is served
        /// </summary>
        /// <param name="mediaId">The media node id</param>
        /// <param name="path">The requested path</param>
        /// <param name="isProtected">Whether the media is protected</param>
        void Requested(int mediaId, string path, bool isProtected);
    }
}
