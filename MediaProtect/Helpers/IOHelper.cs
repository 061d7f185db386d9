using Umbraco.Core.IO;

namespace MediaProtect.Helpers
{
    /// <summary>
    /// File system helper methods
    /// </summary>
    public static class IOHelper
    {
        /// <summary>
        /// Maps a virtual path ("~/App_Data/...") to a full path in the site's folder, with or without a request
        /// </summary>
        /// <param name="virtualPath">The virtual path</param>
        public static string MapPath(string virtualPath)
        {
            return Umbraco.Core.IO.IOHelper.MapPath(virtualPath);
        }

        /// <summary>
        /// Gets the file system of a folder of the site
        /// </summary>
        /// <param name="folder">The virtual path of the folder</param>
        public static PhysicalFileSystem GetPhysicalFileSystem(string folder)
        {
            return new PhysicalFileSystem(folder);
        }
    }
}
