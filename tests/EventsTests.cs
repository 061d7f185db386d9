/*
 * Checks how the package reacts to Umbraco's own media, public access and tree events. The media
 * index follows creates, moves and deletes. Protection is dropped when media goes to the recycle
 * bin, and the rule cache is refreshed on public access changes. The media tree marks protected
 * nodes. Failures in event subscribers or menu building are logged, not thrown. Some checks read
 * the trace log through Log and compare counts of matching lines before and after a call, so
 * earlier entries in the shared log do not matter.
 */
using System.IO;
using System.Linq;
using MediaProtect.Access;
using MediaProtect.Core;
using MediaProtect.Core.Events;
using MediaProtect.Core.Model;
using MediaProtect.DAL.Helpers;
using Umbraco.Core;
using Umbraco.Core.Models;
using Umbraco.Web.Trees;
using Xunit;

namespace MediaProtect.Tests
{
    [Collection("Host")]
    public class EventsTests
    {
        /// <summary>
        /// Reads the whole trace log of the host site so that tests can count or search its lines.
        /// </summary>
        private static string Log()
        {
            return File.ReadAllText(Path.Combine(HostFixture.SiteFolder, "App_Data", "Logs", "UmbracoTraceLog.txt"));
        }

        [Fact]
        public void MediaAndPublicAccessChangesKeepIndexAndCacheInStep()
        {
            var mediaService = ApplicationContext.Current.Services.MediaService;
            var folder = HostFixture.CreateMedia("Events folder");
            var file = HostFixture.CreateMedia("Events file", folder.Id, "/media/8001/e.pdf");
            // No index call is made here, so creating media with a file must index it through the
            // media save handling.
            Assert.Equal(file.Id, IndexHelper.GetNodeIdByMediaFolder("/media/8001/"));

            // The entry is removed by hand before the move, so finding it again shows that the
            // move indexed the file.
            IndexHelper.RemoveNode(file.Id);
            mediaService.Move(file, HostFixture.CreateMedia("Events target").Id);
            Assert.Equal(file.Id, IndexHelper.GetNodeIdByMediaFolder("/media/8001/"));

            var page = HostFixture.CreatePage("Events page");
            MediaAccess.ProtectMedia(false, file.Id, page.Id, page.Id);
            Assert.True(MediaAccess.IsProtected(file.Id));
            // Moving protected media to the recycle bin removes its protection, and the path check
            // shows the item still exists under a new path.
            mediaService.MoveToRecycleBin(file);
            Assert.False(MediaAccess.IsProtected(file.Id));
            Assert.StartsWith("-1,-21,", mediaService.GetById(file.Id).Path);

            // Deleting the media for good removes its index entry.
            mediaService.Delete(file);
            Assert.Equal(0, IndexHelper.GetNodeIdByMediaFolder("/media/8001/"));
            Assert.Null(mediaService.GetById(file.Id));

            var helper = SingleTon<MediaAccessHelper>.Instance;
            Assert.False(MediaAccess.IsProtected(folder.Id));
            // The folder rule is stored without clearing the cache. Saving an unrelated public
            // access entry then makes the rule visible, so a public access save refreshes the
            // cached rules. Deleting both afterwards leaves the folder unprotected again.
            helper.StoreAccessConfiguration(new AccessConfiguration { NodeId = folder.Id, Roles = new System.Collections.Generic.List<string>() });
            var entry = new PublicAccessEntry { ProtectedNodeId = page.Id, LoginNodeId = page.Id, NoAccessNodeId = page.Id, Rules = new[] { new PublicAccessRule { RuleType = "RoleName", RuleValue = "EventsGold" } } };
            ApplicationContext.Current.Services.PublicAccessService.Save(entry);
            Assert.True(MediaAccess.IsProtected(folder.Id));
            helper.Delete(folder.Id);
            ApplicationContext.Current.Services.PublicAccessService.Delete(entry);
            Assert.False(MediaAccess.IsProtected(folder.Id));
        }

        [Fact]
        public void MediaTreeMarksProtectedNodesAndThoseBelowThem()
        {
            var parent = HostFixture.CreateMedia("Tree parent");
            var protectedFolder = HostFixture.CreateMedia("Tree protected", parent.Id);
            HostFixture.CreateMedia("Tree below", protectedFolder.Id);
            HostFixture.CreateMedia("Tree open", parent.Id);
            var page = HostFixture.CreatePage("Tree page");
            MediaAccess.ProtectMedia(false, protectedFolder.Id, page.Id, page.Id);

            // The tree controller gives the protected folder and a node below it the single class
            // "protected", while the open sibling gets none.
            var tree = new MediaTreeController();
            var nodes = tree.GetNodes(parent.Id.ToString());
            Assert.Equal(new[] { "protected" }, nodes.Single(n => n.Name == "Tree protected").CssClasses);
            Assert.Empty(nodes.Single(n => n.Name == "Tree open").CssClasses);
            Assert.Equal(new[] { "protected" }, tree.GetNodes(protectedFolder.Id.ToString()).Single().CssClasses);
        }

        [Fact]
        public void MenuHandlerRunsWithItsHiddenStringsWhoseInsertFailsIsLoggedAndTheMenuStillRenders()
        {
            var media = HostFixture.CreateMedia("Menu media");
            var tree = new MediaTreeController();
            // The number of matching error lines is taken first, so the checks below concern only
            // lines written by these calls.
            var logged = Log().Split('\n').Count(l => l.Contains("Error creating menu item"));

            // Building a media node's menu writes one more error line, yet the menu still holds
            // its four items in this order.
            var menu = tree.GetMenu(media.Id.ToString());
            Assert.Equal(new[] { "create", "move", "delete", "refreshNode" }, menu.Items.Select(i => i.Alias));
            Assert.Equal(logged + 1, Log().Split('\n').Count(l => l.Contains("Error creating menu item")));

            // The menu for id -1 adds no error line.
            tree.GetMenu("-1");
            Assert.Equal(logged + 1, Log().Split('\n').Count(l => l.Contains("Error creating menu item")));
        }

        [Fact]
        public void ProtectionEventSubscribersGetIdAndPathAndAFailingOneIsLoggedNotThrown()
        {
            var seen = new System.Collections.Generic.List<string>();
            MediaAccessEvents.MediaItemProtectedEventHandler record = (s, e) => seen.Add(e.MediaId + " " + e.Path);
            MediaAccessEvents.MediaItemProtectedEventHandler fail = (s, e) => { throw new System.InvalidOperationException("subscriber failed"); };
            MediaAccessEvents.MediaItemProtectionRemovedEventHandler failRemoved = (s, e) => { throw new System.InvalidOperationException("subscriber failed"); };
            // The recording handler is subscribed before the failing one, and each of the two
            // events has a throwing subscriber.
            MediaAccessEvents.MediaItemProtected += record;
            MediaAccessEvents.MediaItemProtected += fail;
            MediaAccessEvents.MediaItemProtectionRemoved += failRemoved;
            try
            {
                // Neither raise throws. The recording handler still sees exactly one call, and
                // each failure leaves an error line that names its raise method.
                new MediaAccessEvents().RaiseMediaItemProtected(5, "-1,5");
                new MediaAccessEvents().RaiseMediaItemRemovedProtection(5, "-1,5");
                Assert.Equal(new[] { "5 -1,5" }, seen);
                Assert.Contains("RaiseMediaItemProtected: Errors occured", Log());
                Assert.Contains("RaiseMediaItemRemovedProtection: Errors occured", Log());
            }
            finally
            {
                MediaAccessEvents.MediaItemProtected -= record;
                MediaAccessEvents.MediaItemProtected -= fail;
                MediaAccessEvents.MediaItemProtectionRemoved -= failRemoved;
            }
        }
    }
}
