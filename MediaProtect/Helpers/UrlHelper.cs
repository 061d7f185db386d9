using System;

namespace MediaProtect.Helpers
{
    /// <summary>
    /// Url helper methods
    /// </summary>
    public static class UrlHelper
    {
        /// <summary>
        /// Checks if a path lies under the media folder, ignoring case
        /// </summary>
        /// <param name="path">The requested path</param>
        /// <param name="mediaFolder">The media folder, e.g. "/media"</param>
        public static bool IsMediaPath(string path, string mediaFolder)
        {
            return path.StartsWith(mediaFolder.TrimEnd('/') + "/", StringComparison.OrdinalIgnoreCase);
        }

        /// <summary>
        /// Returns the path with one leading slash
        /// </summary>
        /// <param name="path">The path</param>
        public static string EnsureFirstSlash(string path)
        {
            return "/" + path.TrimStart('/');
        }
    }
}
