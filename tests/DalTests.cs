/*
 * Checks the data layer directly against the host database. It covers access rules stored by
 * MediaAccessHelper, the request log kept by Logging, the media index kept by IndexHelper, and
 * table setup by CreateDTO. Each test creates its own media through HostFixture and reads back
 * what it wrote. Where exact counts are asserted, the log or index rows are cleared first.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using MediaProtect.Core;
using MediaProtect.Core.Model;
using MediaProtect.DAL;
using MediaProtect.DAL.Helpers;
using MediaProtect.DAL.Model;
using MediaProtect.DAL.Repository;
using MediaProtect.DAL.TypeExtensions;
using Umbraco.Core;
using Xunit;

namespace MediaProtect.Tests
{
    [Collection("Host")]
    public class DalTests
    {
        [Fact]
        public void AccessRulesAreStoredUpdatedReadAndDeleted()
        {
            var folder = HostFixture.CreateMedia("Access folder");
            var login = HostFixture.CreateMedia("Login page");
            var noAccess = HostFixture.CreateMedia("No access page");
            var helper = SingleTon<MediaAccessHelper>.Instance;

            // The same node is stored twice, first as a user-name rule and then as a role rule;
            // the reads below expect the second to replace the first completely, with the user
            // name gone and the flag false.
            helper.StoreAccessConfiguration(new AccessConfiguration { NodeId = folder.Id, LoginNodeId = login.Id, NoRightsNodeId = noAccess.Id, SimpleProtection = true, Username = "anna", Roles = new List<string>() });
            helper.StoreAccessConfiguration(new AccessConfiguration { NodeId = folder.Id, LoginNodeId = login.Id, NoRightsNodeId = noAccess.Id, SimpleProtection = false, Roles = new List<string> { "Gold", "Silver" } });

            // Single returns the stored row, which carries the node's Guid key and the no-access
            // node id, named NoAccessNodeId on the row and NoRightsNodeId in the configuration.
            var stored = helper.Single(folder.Id);
            Assert.Equal(folder.Key, stored.NodeGuid);
            Assert.Equal(noAccess.Id, stored.NoAccessNodeId);
            var config = helper.ReadAccessConfiguration().Single(c => c.NodeId == folder.Id);
            Assert.False(config.SimpleProtection);
            Assert.Equal(new[] { "Gold", "Silver" }, config.Roles);
            Assert.Equal(login.Id, config.LoginNodeId);
            Assert.Null(config.Username);

            // After Delete, both the single-row read and the configuration list must be empty for
            // the node.
            helper.Delete(folder.Id);
            Assert.Null(helper.Single(folder.Id));
            Assert.DoesNotContain(helper.ReadAccessConfiguration(), c => c.NodeId == folder.Id);
        }

        [Fact]
        public void RequestLogIsAddedSearchedOverAllColumnsAndCleared()
        {
            var file = HostFixture.CreateMedia("Annual report", file: "/media/2001/report.pdf");
            // The log is emptied first so that GetAll(null) can be expected to return exactly the
            // two rows added here.
            Logging.DeleteALL();
            Logging.Add(file.Id, "/media/2001/report.pdf", true, "anna", "127.0.0.1", new DateTime(2026, 3, 4, 5, 6, 7));
            // A second row with media id 0, protected false, an empty user name and a different IP
            // gives the search checks a row that differs in every column they use.
            Logging.Add(0, "/media/2002/open.jpg", false, "", "127.0.0.2", DateTime.Now);

            var all = Logging.GetAll(null).ToList();
            Assert.Equal(2, all.Count);
            var row = all.Single(r => r.MediaId == file.Id);
            // The media name is not passed to Add, so it must be looked up from the node with that
            // id; the timestamp comes back unchanged and the id is assigned on insert.
            Assert.Equal("Annual report", row.MediaName);
            Assert.True(row.LogId > 0);
            Assert.Equal(new DateTime(2026, 3, 4, 5, 6, 7), row.LogDateTime);
            // The term "annual" matches the media name "Annual report" regardless of case, an IP
            // address matches the IP column, and a term found nowhere yields nothing.
            Assert.Equal(file.Id, Logging.GetAll("annual").Single().MediaId);
            Assert.Equal("/media/2002/open.jpg", Logging.GetAll("127.0.0.2").Single().Path);
            Assert.Empty(Logging.GetAll("nothing-like-this"));

            Logging.DeleteALL();
            // After DeleteALL, even a search with an empty term finds nothing.
            Assert.Empty(Logging.GetAll(""));
        }

        [Fact]
        public void IndexMapsMediaFoldersToNodes()
        {
            var folder = HostFixture.CreateMedia("Index folder");
            var file = HostFixture.CreateMedia("Photo", folder.Id, "/media/3001/Photo.JPG");
            // An image-cropper style JSON value is stored as the file; the index is expected to
            // take the folder from its src entry.
            var cropped = HostFixture.CreateMedia("Cropped", folder.Id, "{\"src\":\"/media/3002/crop.png\",\"crops\":[]}");

            // Rebuild indexes all media, and each entry maps a file's folder to its node id:
            // /media/3001/Photo.JPG gives /media/3001/. An unknown folder gives 0.
            IndexHelper.Rebuild();
            Assert.Equal(file.Id, IndexHelper.GetNodeIdByMediaFolder("/media/3001/"));
            Assert.Equal(cropped.Id, IndexHelper.GetNodeIdByMediaFolder("/media/3002/"));
            Assert.Equal(0, IndexHelper.GetNodeIdByMediaFolder("/media/9999/"));
            var count = IndexHelper.GetIndexCount();
            Assert.True(count >= 2);
            Assert.True(IndexHelper.GetLastUpdateDate() > DateTime.Now.AddMinutes(-5));

            // Indexing a node that is already indexed must not add a second entry, so the count
            // stays the same.
            IndexHelper.IndexNode(file.Id);
            Assert.Equal(count, IndexHelper.GetIndexCount());
            IndexHelper.RemoveNode(file.Id);
            Assert.Equal(0, IndexHelper.GetNodeIdByMediaFolder("/media/3001/"));
            // IndexMediaAndChildren on the parent folder brings back the entry that RemoveNode
            // took out.
            IndexHelper.IndexMediaAndChildren(folder.Id);
            Assert.Equal(file.Id, IndexHelper.GetNodeIdByMediaFolder("/media/3001/"));

            // Media that has never been saved and has a null umbracoFile value converts to an
            // index item with no folder.
            var empty = ApplicationContext.Current.Services.MediaService.CreateMedia("No file yet", folder.Id, "File");
            empty.SetValue("umbracoFile", null);
            Assert.Null(empty.ToMediaProtectIndexItem().UmbracoFolder);
        }

        [Fact]
        public void CreateDtoInstallsAndUninstallsItsTableOnce()
        {
            var database = ApplicationContext.Current.DatabaseContext.Database;
            var dto = new CreateDTO<MediaProtectIndexItem>();
            // UnInstall runs twice in a row and must not fail when the table is already gone. The
            // information_schema query uses MySQL's DATABASE(), so it counts only tables in the
            // current schema.
            dto.UnInstall();
            dto.UnInstall();
            Assert.Equal(0, database.ExecuteScalar<int>("SELECT COUNT(*) FROM information_schema.tables WHERE table_schema = DATABASE() AND table_name = 'MediaProtectIndex'"));
            dto.Install();
            database.Insert(new MediaProtectIndexItem { NodeId = 5, UmbracoFolder = "/media/5/", IndexDateTime = DateTime.Now });
            // A second Install keeps the row inserted after the first one, so Install must leave
            // an existing table and its data in place.
            dto.Install();
            Assert.Equal(1, IndexHelper.GetIndexCount());
            database.Execute("DELETE FROM MediaProtectIndex");
            // On an empty index, the last update date is DateTime.MinValue rather than an error.
            Assert.Equal(DateTime.MinValue, IndexHelper.GetLastUpdateDate());
        }
    }
}
