/*
 * Exercises the library directly, without the web host: the Request class's logging and access
 * decisions, Library's questions about rules, and the Protection calls that change them. Requests
 * are faked through HostFixture.SignIn, which sets HttpContext.Current with a name, url and
 * headers, so each call reads the request set up last. Each test makes its own folder, pages,
 * member and role under distinct names, since all tests share one booted host and database.
 */
using System.Linq;
using System.Reflection;
using MediaProtect.Core.Helpers;
using Logging = MediaProtect.DAL.Logging;
using MediaProtect.Library;
using MediaProtect.Library.TypeExtensions;
using Umbraco.Core;
using Xunit;

namespace MediaProtect.Tests
{
    [Collection("Host")]
    public class LibraryTests
    {
        /// <summary>A folder protected for a role, with a file in it, and an open file.</summary>
        private static Umbraco.Core.Models.IMedia ProtectedFile(string name, string file, string role)
        {
            var folder = HostFixture.CreateMedia(name + " folder");
            // The rule goes on the folder with its own login and no-access pages, so the file
            // created under it at the end is protected only through its parent.
            Protection.ProtectMedia(false, folder.Id, HostFixture.CreatePage(name + " login").Id, HostFixture.CreatePage(name + " no access").Id);
            Protection.AddMembershipRoleToMedia(folder.Id, role);
            var members = ApplicationContext.Current.Services.MemberService;
            members.CreateMemberWithIdentity(name + "-member", name, name, new Umbraco.Core.Models.MemberType { Alias = "Member" });
            members.AssignRole(name + "-member", role);
            return HostFixture.CreateMedia(name + " file", folder.Id, file);
        }

        [Fact]
        public void LogHandlerLogsProtectedRequestsWhileLoggingIsOn()
        {
            var file = ProtectedFile("loghandler", "/media/9001/p.pdf", "LogGold");
            var request = new Request();
            Logging.DeleteALL();
            HostFixture.SignIn("loghandler-member", url: "/media/9001/p.pdf?v=1");
            // Logging is still off, so this protected request leaves no row.
            request.Requested(file.Id, "/media/9001/p.pdf", true);
            Assert.Empty(Logging.GetAll(null));

            HostFixture.SetSetting("/mediaProtect/settings/log", "True");
            try
            {
                request.Requested(file.Id, "/media/9001/p.pdf", true);
                var row = Logging.GetAll(null).Single();
                // The logged path is the current request's url with its ?v=1 query, not the path
                // handed to Requested; the IP comes from the fake worker request and the name from
                // the media item.
                Assert.Equal(new object[] { file.Id, "/media/9001/p.pdf?v=1", true, "loghandler-member", "127.0.0.1", "loghandler file" },
                    new object[] { row.MediaId, row.Path, row.Protected, row.UserName, row.UserIP, row.MediaName });

                HostFixture.SignIn(null, url: "/media/9002/open.pdf");
                // An open file has no media id and is not protected; it is logged only once
                // logPublicMedia is switched on.
                request.Requested(0, "/media/9002/open.pdf", false);
                Assert.Single(Logging.GetAll(null));
                HostFixture.SetSetting("/mediaProtect/settings/log/@logPublicMedia", "True");
                request.Requested(0, "/media/9002/open.pdf", false);
                Assert.Equal(2, Logging.GetAll(null).Count());

                // A MediaProtect-NoLogging header and a file name containing _donotlog each keep a
                // protected request out of the log, so the count stays at two.
                HostFixture.SignIn(null, false, "/media/9001/p.pdf", "MediaProtect-NoLogging: yes");
                request.Requested(file.Id, "/media/9001/p.pdf", true);
                HostFixture.SignIn(null, url: "/media/9001/p_donotlog.pdf");
                request.Requested(file.Id, "/media/9001/p_donotlog.pdf", true);
                Assert.Equal(2, Logging.GetAll(null).Count());
            }
            finally
            {
                HostFixture.SetSetting("/mediaProtect/settings/log", "False");
                HostFixture.SetSetting("/mediaProtect/settings/log/@logPublicMedia", "False");
                Logging.DeleteALL();
            }
        }

        [Fact]
        public void ImageGenJudgesAResizedCopyByItsOriginal()
        {
            ProtectedFile("imagegen", "/media/9101/p.jpg", "ImageGold");
            var request = new Request();
            // The resizer url names the original file in its upload query; Requesting judges it by
            // that file's rule, and the login redirect carries the original's path as ReturnUrl.
            HostFixture.SignIn(null, url: "/media/system/px/?upload=media/9101/p.jpg");
            var result = request.Requesting("/media/system/px/");
            Assert.False(result.HasAccess);
            Assert.Equal("/imagegen-login/?ReturnUrl=%2fmedia%2f9101%2fp.jpg", result.RedirectPage);

            HostFixture.SignIn("imagegen-member", url: "/media/system/px/?upload=media/9101/p.jpg");
            Assert.True(request.Requesting("/media/system/px/").HasAccess);
            HostFixture.SignIn(null, url: "/media/9101/p.jpg");
            result = request.Requesting("/media/9101/p.jpg");
            Assert.True(result.HasAccess);
            Assert.True(result.IsProtected);
            Assert.True(result.IsUmbracoMedia);

            // With no subscriber, the file is still judged by the media folder and its rules.
            var handlers = typeof(Request).GetField("RequestingHandler", BindingFlags.NonPublic | BindingFlags.Static);
            var subscribers = handlers.GetValue(null);
            handlers.SetValue(null, null);
            try
            {
                result = request.Requesting("/media/9101/p.jpg");
                Assert.Equal(new[] { true, true, true }, new[] { result.HasAccess, result.IsProtected, result.IsUmbracoMedia });
            }
            finally
            {
                handlers.SetValue(null, subscribers);
            }
        }

        [Fact]
        public void LibraryAndHelperExtensionsAnswerAsMediaAccessAndProtectionChangesRules()
        {
            var file = ProtectedFile("library", "/media/9201/f.pdf", "LibGold");
            // With the folder at the root, file.Path reads -1, folder id, file id, so the second
            // entry is the folder.
            var folderId = int.Parse(file.Path.Split(',')[1]);
            Protection.AddMembershipUserToMedia(folderId, "library-bob");
            Assert.True(Library.Library.IsProtected(file.Id, file.Path));
            Assert.True(Library.Library.IsProtected("/media/9201/f.pdf"));
            Assert.Equal(new[] { "LibGold" }, Library.Library.AllowedGroups("/media/9201/f.pdf"));
            Assert.Equal(new[] { "library-bob" }, Library.Library.AllowedMembers(file.Id, file.Path));
            // Lookups by role or user return the folder that holds the rule, not the file below
            // it.
            Assert.Equal(new[] { folderId }, Library.Library.GetProtectedNodesForRole("LibGold"));
            Assert.Equal(new[] { folderId }, Library.Library.GetProtectedNodesForUser("library-bob"));
            // Even with a user on its rule, the folder is not reported as protected by user name.
            Assert.False(Protection.IsProtectedByUserName(folderId));

            HostFixture.SignIn("library-member");
            Assert.Equal("library-member", Library.Library.GetCurrentUserName());
            // Checks by path, by id and path, and through the UmbracoHelper extensions agree for
            // the member in the role and for an anonymous request.
            Assert.True(Library.Library.HasAccess("/media/9201/f.pdf"));
            Assert.True(ContextHelper.UmbracoHelper.MediaHasAccess(file.Id));
            Assert.True(ContextHelper.UmbracoHelper.MediaIsProtected(file.Id));
            HostFixture.SignIn(null);
            Assert.Equal(string.Empty, Library.Library.GetCurrentUserName());
            Assert.False(Library.Library.HasAccess(file.Id, file.Path));
            Assert.False(ContextHelper.UmbracoHelper.MediaHasAccess(file.Id));
            // An id with no media item answers false to both questions.
            Assert.False(ContextHelper.UmbracoHelper.MediaHasAccess(987654));
            Assert.False(ContextHelper.UmbracoHelper.MediaIsProtected(987654));

            Protection.RemoveMembershipRoleFromMedia(folderId, "LibGold");
            Protection.RemoveMembershipUserFromMedia(folderId, "library-bob");
            // Removing the role and user empties the allow lists, while the rule itself stays
            // until RemoveProtection.
            Assert.Empty(Library.Library.AllowedGroups("/media/9201/f.pdf"));
            Assert.Empty(Library.Library.AllowedMembers(file.Id, file.Path));
            Protection.RemoveProtection(folderId);
            Assert.False(Library.Library.IsProtected("/media/9201/f.pdf"));
        }
    }
}
