using MediaProtect.DAL.Helpers;

namespace MediaProtect.Helpers
{
    /// <summary>
    /// Conversions between media file urls and media nodes
    /// </summary>
    public static class Convert
    {
        /// <summary>
        /// Finds the media node of a media file through the index of media folders
        /// </summary>
        /// <param name="fileName">The url of the file, e.g. "/media/1051/photo.jpg?width=100"</param>
        /// <returns>The node id, or 0 when the file's folder is not indexed</returns>
        public static int FilenameToNodeId(string fileName)
        {
            var path = fileName.Split('?')[0];
            return IndexHelper.GetNodeIdByMediaFolder(path.Substring(0, path.LastIndexOf('/') + 1).ToLower());
        }
    }
}
