// Stand-in for the Umbraco 7 back office, only as far as the plug-in's jobs need it: each call is
// an HTTP call at umbraco/backoffice/UmbracoApi/HostApi/{action}, made by a signed-in back-office
// user (the first back-office user may be created by anyone, as Umbraco's installer does).
using System.IO;
using System.Linq;
using System.Xml;
using Newtonsoft.Json.Linq;
using System.Net;
using System.Net.Http;
using System.Web.Http;
using Umbraco.Core;
using Umbraco.Core.IO;
using Umbraco.Core.Models;
using Umbraco.Web.Mvc;
using Umbraco.Web.WebApi;

namespace Umbraco.Web.WebServices
{
    [PluginController("UmbracoApi")]
    public class HostApiController : UmbracoAuthorizedApiController
    {
        private static Core.Services.ServiceContext Services
        {
            get { return ApplicationContext.Current.Services; }
        }

        [HttpPost, AllowAnonymous]
        public HttpResponseMessage CreateUser(string username, string password, string language = "en")
        {
            if (Security.CurrentUser == null && ApplicationContext.Current.DatabaseContext.Database.ExecuteScalar<int>("SELECT COUNT(*) FROM umbracoUser") > 0)
            {
                return Request.CreateResponse(HttpStatusCode.Unauthorized);
            }
            Services.UserService.CreateUser(username, password, language);
            return Request.CreateResponse(HttpStatusCode.OK, Services.UserService.GetUser(username));
        }

        /// <summary>The back office page's data: the dashboard sections, the tabs of one, and the plug-ins' scripts.</summary>
        [HttpGet]
        public object GetBackOffice(string section)
        {
            var dashboard = new XmlDocument();
            dashboard.Load(IOHelper.MapPath("~/config/Dashboard.config"));
            var manifests = Directory.GetFiles(IOHelper.MapPath("~/App_Plugins"), "package.manifest", SearchOption.AllDirectories);
            return new
            {
                Sections = dashboard.SelectNodes("//section/areas/area").Cast<XmlNode>().Select(a => a.InnerText).Distinct(),
                Tabs = dashboard.SelectNodes("//section[areas/area='" + section.Replace("'", string.Empty) + "']/tab").Cast<XmlElement>()
                    .Select(t => new { Caption = t.GetAttribute("caption"), View = t.SelectSingleNode("control").InnerText.Trim() }),
                Scripts = manifests.SelectMany(m => JObject.Parse(File.ReadAllText(m))["javascript"]?.Values<string>() ?? Enumerable.Empty<string>()).Select(v => v.TrimStart('~')),
            };
        }

        [HttpPost]
        public IMember CreateMember(string username, string password, string email = null)
        {
            var member = Services.MemberService.CreateMemberWithIdentity(username, email ?? username, username, Services.MemberTypeService.GetAll().First());
            Services.MemberService.SavePassword(member, password);
            return member;
        }

        /// <summary>Gives the member the role; the role is made when it does not exist yet.</summary>
        [HttpPost]
        public void AssignRole(string username, string role)
        {
            Services.MemberService.AssignRole(username, role);
        }

        [HttpPost]
        public IMedia CreateMediaFolder(string name, int parentId = -1)
        {
            var folder = Services.MediaService.CreateMedia(name, parentId, "Folder");
            Services.MediaService.Save(folder);
            return folder;
        }

        /// <summary>The request body is the file; it is stored as /media/{id}/{fileName}.</summary>
        [HttpPost]
        public IMedia UploadMedia(string name, string fileName, int parentId = -1)
        {
            var media = Services.MediaService.CreateMedia(name, parentId, "File");
            Services.MediaService.Save(media);
            var url = string.Format("/media/{0}/{1}", media.Id, Path.GetFileName(fileName));
            var file = IOHelper.MapPath("~" + url);
            Directory.CreateDirectory(Path.GetDirectoryName(file));
            File.WriteAllBytes(file, Request.Content.ReadAsByteArrayAsync().Result);
            media.SetValue("umbracoFile", url);
            Services.MediaService.Save(media);
            return media;
        }

        [HttpPost]
        public IMedia MoveMedia(int id, int parentId)
        {
            var media = Services.MediaService.GetById(id);
            Services.MediaService.Move(media, parentId);
            return media;
        }

        [HttpPost]
        public IMedia TrashMedia(int id)
        {
            var media = Services.MediaService.GetById(id);
            Services.MediaService.MoveToRecycleBin(media);
            return media;
        }

        [HttpPost]
        public void DeleteMedia(int id)
        {
            Services.MediaService.Delete(Services.MediaService.GetById(id));
        }

        /// <summary>A content page, served at its url.</summary>
        [HttpPost]
        public object CreateContent(string name, int parentId = -1)
        {
            var content = Services.ContentService.CreateContentWithIdentity(name, parentId, "Page");
            return new { content.Id, content.Name, content.Path, Url = new UmbracoHelper(UmbracoContext.Current).NiceUrl(content.Id) };
        }

        /// <summary>Protects a content page (and what lies below it) for the members of a role.</summary>
        [HttpPost]
        public void SetPublicAccess(int contentId, int loginId, int noAccessId, string role)
        {
            Services.PublicAccessService.Save(new PublicAccessEntry
            {
                ProtectedNodeId = contentId,
                LoginNodeId = loginId,
                NoAccessNodeId = noAccessId,
                Rules = new[] { new PublicAccessRule { RuleType = "RoleName", RuleValue = role } },
            });
        }
    }
}
