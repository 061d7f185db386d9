/*
 * Exercises media access rules end to end against the shared host. Each test builds media and
 * pages through HostFixture, attaches rules through MediaAccess or MediaAccessHelper, and signs a
 * visitor in or out. It then asks ValidationHelper about a file path, or MediaAccess about a node
 * id. Validation works from file paths, so the media index must hold the files before any path is
 * checked. The Host collection shares one site among all test classes, so settings changed here
 * are set back and every test signs out before it ends.
 */
using System.Collections.Generic;
using MediaProtect.Access;
using MediaProtect.Core;
using MediaProtect.Core.Providers.Authentication;
using MediaProtect.DAL.Helpers;
using MediaProtect.Helpers;
using MediaProtect.Repository.Authentication;
using Umbraco.Core;
using Umbraco.Core.Models;
using Xunit;

namespace MediaProtect.Tests
{
    [Collection("Host")]
    public class AccessRuleTests
    {
        /// <summary>
        /// Creates a member whose name, email and user name are all the given name, optionally puts
        /// it in a role, and returns the user record that the authentication repository builds for
        /// that name; the HasAccess overloads below take that record.
        /// </summary>
        private static IUser Member(string name, string role = null)
        {
            var members = ApplicationContext.Current.Services.MemberService;
            members.CreateMemberWithIdentity(name, name, name, new Umbraco.Core.Models.MemberType { Alias = "Member" });
            if (role != null)
            {
                members.AssignRole(name, role);
            }
            return SingleTon<AuthenticationRepository>.Instance.GetUser(name);
        }

        [Fact]
        public void NearestRuleWinsDownTheMediaTreeByUserNameOrRole()
        {
            var top = HostFixture.CreateMedia("Rules top");
            var sub = HostFixture.CreateMedia("Rules sub", top.Id);
            var file = HostFixture.CreateMedia("Rules file", sub.Id, "/media/6001/f.pdf");
            var other = HostFixture.CreateMedia("Rules other", top.Id, "/media/6002/o.pdf");
            var loginTop = HostFixture.CreatePage("Rules login top");
            var noAccessTop = HostFixture.CreatePage("Rules no access top");
            var loginSub = HostFixture.CreatePage("Rules login sub");
            var noAccessSub = HostFixture.CreatePage("Rules no access sub");
            // The top folder gets a role rule (flag false) and the sub folder a user-name rule
            // (flag true), each with its own login and no-access pages, so each redirect below
            // shows which rule applied.
            MediaAccess.ProtectMedia(false, top.Id, loginTop.Id, noAccessTop.Id);
            MediaAccess.AddMembershipRoleToMedia(top.Id, "RulesGold");
            MediaAccess.ProtectMedia(true, sub.Id, loginSub.Id, noAccessSub.Id);
            MediaAccess.AddMembershipUserToMedia(sub.Id, "rules-anna");
            // The same user is added a second time; AllowedMembers below still expects a single
            // name, so a repeated add must not create a second entry.
            MediaAccess.AddMembershipUserToMedia(sub.Id, "rules-anna");
            var anna = Member("rules-anna");
            var gold = Member("rules-gold", "RulesGold");

            // Validate resolves a file path through the media index, so both files under top are
            // indexed here before any path is checked.
            IndexHelper.IndexMediaAndChildren(top.Id);
            HostFixture.SignIn("rules-gold");
            // The role member satisfies the top rule, but the nearer sub rule names only one user,
            // so the sub folder's no-access page is expected rather than the top one.
            Assert.Equal("/rules-no-access-sub/", ValidationHelper.Validate("/media/6001/f.pdf").RedirectPage);
            HostFixture.SignIn("rules-anna");
            // The other file sits directly under top, so only the role rule counts for the
            // user-name member and the top no-access page is expected.
            Assert.Equal("/rules-no-access-top/", ValidationHelper.Validate("/media/6002/o.pdf").RedirectPage);
            HostFixture.SignIn(null);
            // An anonymous visitor is sent to the nearest rule's login page with a return address
            // appended; only the prefix is checked here.
            Assert.StartsWith("/rules-login-sub/?ReturnUrl=", ValidationHelper.Validate("/media/6001/f.pdf").RedirectPage);
            Assert.Equal(new[] { "rules-anna" }, MediaAccess.AllowedMembers(file.Id, file.Path));
            Assert.True(MediaAccess.IsProtected(file.Id));
            Assert.True(MediaAccess.HasAccess(file.Id, anna));
            Assert.False(MediaAccess.HasAccess(file.Id, gold));
            Assert.True(MediaAccess.HasAccess(other.Id, gold));
            Assert.False(MediaAccess.HasAccess(other.Id, anna));
            // With no user, protected media is refused, while media with no rule on it or above
            // it, and an id the test never creates, are let through.
            Assert.False(MediaAccess.HasAccess(other.Id, (IUser)null));
            Assert.True(MediaAccess.HasAccess(HostFixture.CreateMedia("Rules open").Id, (IUser)null));
            Assert.True(MediaAccess.HasAccess(987654, (IUser)null));

            // An inherited rule is cached once for the file, not again at each check.
            var cached = CachingHelper.GetFromCache<List<AccessData>>("AccessData");
            // The list is taken by reference before these checks, so an unchanged count after two
            // more checks shows that no further entry is added for the file.
            MediaAccess.HasAccess(file.Id, anna);
            var count = cached.Count;
            MediaAccess.HasAccess(file.Id, anna);
            Assert.Equal(count, cached.Count);

            // Above the media root the given member is checked, not the one signed in.
            var page = HostFixture.CreatePage("Rules page");
            // A content page is protected by a role rule through the public access service, so the
            // checks on its id go through a public-access rule rather than a media rule.
            ApplicationContext.Current.Services.PublicAccessService.Save(new PublicAccessEntry { ProtectedNodeId = page.Id, LoginNodeId = loginTop.Id, NoAccessNodeId = noAccessTop.Id, Rules = new[] { new PublicAccessRule { RuleType = "RoleName", RuleValue = "RulesGold" } } });
            // The member is passed by name as a plain object while nobody is signed in, and it
            // still gets access through its role.
            Assert.True(MediaAccess.HasAccess(page.Id, (object)"rules-gold"));
            HostFixture.SignIn("rules-gold");
            // The signed-in role member would pass, so a false result can only come from the
            // user-name member passed in.
            Assert.False(MediaAccess.HasAccess(page.Id, anna));
            HostFixture.SignIn(null);
        }

        [Fact]
        public void ValidationSendsVisitorsToTheLoginPageAndMembersWithoutRightsToTheNoAccessPage()
        {
            var folder = HostFixture.CreateMedia("Valid folder");
            var file = HostFixture.CreateMedia("Valid file", folder.Id, "/media/7001/f.pdf");
            var open = HostFixture.CreateMedia("Valid open", file: "/media/7002/o.pdf");
            // Both files are indexed so that Validate can map their paths to nodes before the
            // folder rule is set.
            IndexHelper.IndexNode(file.Id);
            IndexHelper.IndexNode(open.Id);
            MediaAccess.ProtectMedia(false, folder.Id, HostFixture.CreatePage("Valid Login").Id, HostFixture.CreatePage("Valid No Access").Id);
            MediaAccess.AddMembershipRoleToMedia(folder.Id, "ValidGold");
            Member("valid-gold", "ValidGold");
            Member("valid-silver", "ValidSilver");
            ApplicationContext.Current.Services.UserService.CreateUser("valid-editor", "secret", "en");

            HostFixture.SignIn(null);
            Assert.True(ValidationHelper.Validate("/media/7002/o.pdf").HasAccess);
            var result = ValidationHelper.Validate("/media/7001/f.pdf");
            Assert.False(result.HasAccess);
            // For an anonymous visitor the login page carries the requested path as a URL-encoded
            // ReturnUrl with lowercase escapes: /media/7001/f.pdf becomes %2fmedia%2f7001%2ff.pdf.
            Assert.Equal("/valid-login/?ReturnUrl=%2fmedia%2f7001%2ff.pdf", result.RedirectPage);
            // With disableReturnUrl on, the same request goes to the bare login page; the setting
            // is turned back off at once because the host is shared.
            HostFixture.SetSetting("/mediaProtect/various/disableReturnUrl", "True");
            Assert.Equal("/valid-login/", ValidationHelper.Validate("/media/7001/f.pdf").RedirectPage);
            HostFixture.SetSetting("/mediaProtect/various/disableReturnUrl", "False");

            HostFixture.SignIn("valid-silver");
            // A signed-in member without the ValidGold role goes to the no-access page, not to the
            // login page.
            Assert.Equal("/valid-no-access/", ValidationHelper.Validate("/media/7001/f.pdf").RedirectPage);
            HostFixture.SignIn("valid-gold");
            // The path is given in upper case and access is still expected, so file path matching
            // must ignore case.
            Assert.True(ValidationHelper.Validate("/media/7001/F.PDF").HasAccess);

            // A back-office user is not a member, so it is refused until
            // allowAccessForUmbracoUsers is turned on; the setting is turned off again afterwards.
            HostFixture.SignIn("valid-editor", backOffice: true);
            Assert.False(ValidationHelper.Validate("/media/7001/f.pdf").HasAccess);
            HostFixture.SetSetting("/mediaProtect/settings/allowAccessForUmbracoUsers", "True");
            Assert.True(ValidationHelper.Validate("/media/7001/f.pdf").HasAccess);
            HostFixture.SetSetting("/mediaProtect/settings/allowAccessForUmbracoUsers", "False");
            HostFixture.SignIn(null);
        }

        [Fact]
        public void ClearingTheCacheThroughTheRefresherAppliesRulesStoredMeanwhile()
        {
            var folder = HostFixture.CreateMedia("Cache folder");
            Assert.False(MediaAccess.IsProtected(folder.Id));
            // The rule is written through the helper only, so the next IsProtected still reads the
            // cached rules and returns false.
            SingleTon<MediaAccessHelper>.Instance.StoreAccessConfiguration(new Core.Model.AccessConfiguration { NodeId = folder.Id, Roles = new System.Collections.Generic.List<string> { "CacheGold" } });
            Assert.False(MediaAccess.IsProtected(folder.Id));
            // Clearing the cache makes the next check load the rules again, so the stored role
            // rule now takes effect.
            CachingHelper.ClearCache();
            Assert.True(MediaAccess.IsProtected(folder.Id));
        }
    }
}
