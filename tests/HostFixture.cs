using System;
using System.IO;
using System.Security.Principal;
using System.Web;
using System.Xml;
using MediaProtect.Helpers;
using Umbraco.Core;
using Umbraco.Core.Models;
using Umbraco.Web.Security;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace MediaProtect.Tests
{
    /// <summary>
    /// Boots the host once, on a site folder of the tests' own laid out from the site template
    /// and the plug-in's App_Plugins, with the database that the environment variable
    /// umbracoDbDSN names. The plug-in installs itself at that first start.
    /// </summary>
    public class HostFixture
    {
        private static readonly object Locker = new object();

        public HostFixture()
        {
            lock (Locker)
            {
                if (SiteFolder != null)
                {
                    return;
                }
                var siteFolder = Path.Combine(Path.GetTempPath(), "mediaprotect-site-" + Guid.NewGuid().ToString("N"));
                Copy(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "site-template"), siteFolder);
                Copy(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "App_Plugins"), Path.Combine(siteFolder, "App_Plugins"));
                Directory.CreateDirectory(Path.Combine(siteFolder, "App_Data", "TEMP", "ClientDependency"));
                File.WriteAllText(Path.Combine(siteFolder, "App_Data", "TEMP", "ClientDependency", "old.js"), "//");
                SiteFolder = siteFolder;
                UmbracoApplicationBase.Boot(siteFolder);
            }
        }

        public static string SiteFolder { get; private set; }

        public static string ConfigFile
        {
            get { return Path.Combine(SiteFolder, "App_Plugins", "mediaprotect", "config", "mediaprotect.config"); }
        }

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

        /// <summary>A content page, such as a login or no-access page.</summary>
        public static IContent CreatePage(string name)
        {
            return ApplicationContext.Current.Services.ContentService.CreateContentWithIdentity(name, -1, "Page");
        }

        /// <summary>A request for the url, signed in as a member, as a back-office user, or (null) by nobody.</summary>
        public static void SignIn(string name, bool backOffice = false, string url = "/", params string[] headers)
        {
            HttpContext.Current = new HttpContext(new WorkerRequest(url, headers));
            if (name != null)
            {
                HttpContext.Current.User = new GenericPrincipal(new GenericIdentity(name, backOffice ? WebSecurity.BackOfficeAuthenticationType : "UmbracoMember"), new string[0]);
            }
        }

        /// <summary>Sets a setting of mediaprotect.config (an element's text or an attribute) and drops the cached settings.</summary>
        public static void SetSetting(string xpath, string value)
        {
            var config = new XmlDocument();
            config.Load(ConfigFile);
            config.SelectSingleNode(xpath).InnerXml = value;
            config.Save(ConfigFile);
            CachingHelper.ClearCache(true);
        }

        private static void Copy(string from, string to)
        {
            foreach (var file in Directory.GetFiles(from, "*", SearchOption.AllDirectories))
            {
                var target = Path.Combine(to, file.Substring(from.Length + 1));
                Directory.CreateDirectory(Path.GetDirectoryName(target));
                File.Copy(file, target, true);
            }
        }
    }

    /// <summary>A request from 127.0.0.1 for a url ("/path?query") with headers ("Name: value").</summary>
    internal class WorkerRequest : System.Web.Hosting.SimpleWorkerRequest
    {
        private readonly string _path;
        private readonly string _query;
        private readonly string[][] _headers;

        public WorkerRequest(string url, string[] headers)
            : base(url.Split('?')[0].TrimStart('/'), url.Contains("?") ? url.Substring(url.IndexOf('?') + 1) : string.Empty, TextWriter.Null)
        {
            _path = url.Split('?')[0];
            _query = url.Contains("?") ? url.Substring(url.IndexOf('?') + 1) : string.Empty;
            _headers = Array.ConvertAll(headers, h => h.Split(new[] { ": " }, 2, StringSplitOptions.None));
        }

        public override string GetUriPath() { return _path; }
        public override string GetQueryString() { return _query; }
        public override string GetRawUrl() { return _query.Length == 0 ? _path : _path + "?" + _query; }
        public override string GetRemoteAddress() { return "127.0.0.1"; }
        public override string[][] GetUnknownRequestHeaders() { return _headers; }
    }

    [CollectionDefinition("Host")]
    public class HostCollection : ICollectionFixture<HostFixture>
    {
    }
}
