// Stand-in for Umbraco 7's IOHelper and SystemDirectories: "~/" paths map into the site folder.
using System.IO;

namespace Umbraco.Core.IO
{
    public static class IOHelper
    {
        /// <summary>The site folder, set when the host boots.</summary>
        public static string Root { get; internal set; }

        public static string MapPath(string path)
        {
            return Path.Combine(Root, path.TrimStart('~', '/').Replace('/', Path.DirectorySeparatorChar));
        }
    }

    public static class SystemDirectories
    {
        public static string AppPlugins { get { return "~/App_Plugins"; } }
        public static string Data { get { return "~/App_Data"; } }
    }
}

namespace Umbraco.Core.IO
{
    /// <summary>Files below a folder of the site.</summary>
    public class PhysicalFileSystem
    {
        private readonly string _rootPath;

        public PhysicalFileSystem(string virtualRoot)
        {
            _rootPath = IOHelper.MapPath(virtualRoot);
        }

        /// <summary>A full path, or a path relative to the folder.</summary>
        public bool FileExists(string path)
        {
            return File.Exists(Path.Combine(_rootPath, path));
        }
    }
}
