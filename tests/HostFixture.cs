using System;
using System.IO;
using MediaProtect.DAL.Model;
using MediaProtect.DAL.Repository;
using Umbraco.Core;
using Umbraco.Core.Models;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace MediaProtect.Tests
{
    /// <summary>
    /// Boots the host once, on a site folder of the tests' own and the database that the
    /// environment variable umbracoDbDSN names.
    /// </summary>
    public class HostFixture
    {
        private static readonly object Locker = new object();
        private static string _siteFolder;

        public HostFixture()
        {
            lock (Locker)
            {
                if (_siteFolder != null)
                {
                    return;
                }
                _siteFolder = Path.Combine(Path.GetTempPath(), "mediaprotect-site-" + Guid.NewGuid().ToString("N"));
                Directory.CreateDirectory(_siteFolder);
                UmbracoApplicationBase.Boot(_siteFolder);
                new CreateDTO<LoggingModel>().Install();
                new CreateDTO<MediaProtectIndexItem>().Install();
                new CreateDTO<MediaProtectAccessDTO>().Install();
            }
        }

        public string SiteFolder { get { return _siteFolder; } }

        /// <summary>Saves a media item through the host's media service; a file gets its umbracoFile.</summary>
        public static IMedia CreateMedia(string name, int parentId = -1, string file = null)
        {
            var mediaService = ApplicationContext.Current.Services.MediaService;
            var media = mediaService.CreateMedia(name, parentId, file == null ? "Folder" : "File");
            if (file != null)
            {
                media.SetValue("umbracoFile", file);
            }
            mediaService.Save(media);
            return media;
        }
    }

    [CollectionDefinition("Host")]
    public class HostCollection : ICollectionFixture<HostFixture>
    {
    }
}
