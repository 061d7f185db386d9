/*
 * Drives three dashboard API controllers the way the back office would. The log viewer pages,
 * searches, exports to CSV and clears the request log. The indexer reports status, rebuilds, and
 * re-indexes a subtree, and the localization controller returns translated texts. Data is seeded
 * through Logging, IndexHelper and HostFixture, and the tests then check the models the
 * controllers return. The CSV settings changed for the export are restored in a finally block so
 * later tests see the default delimiter and string indicator.
 */
using System;
using System.Linq;
using MediaProtect.Controllers;
using MediaProtect.DAL;
using MediaProtect.DAL.Helpers;
using Umbraco.Core;
using Xunit;

namespace MediaProtect.Tests
{
    [Collection("Host")]
    public class DashboardApiTests
    {
        [Fact]
        public void LogViewerPagesSearchesExportsAndClears()
        {
            var file = HostFixture.CreateMedia("Annual brochure", file: "/media/4001/file.pdf");
            // The log is cleared and then filled with 31 rows: 30 for one media item and one with
            // an apostrophe in its path, so paging and quoting can both be checked.
            Logging.DeleteALL();
            for (var i = 0; i < 30; i++)
            {
                Logging.Add(file.Id, "/media/4001/file.pdf", true, "anna", "127.0.0.1", DateTime.Now);
            }
            Logging.Add(0, "/media/4002/it's.jpg", false, "", "127.0.0.9", DateTime.Now);
            var controller = new MediaProtectLogApiController();

            // Page 2 of 31 rows holds 6 entries, which means a page size of 25: 31 − 25 = 6,
            // giving 2 pages in all.
            var page = controller.GetAll(null, 2);
            Assert.Equal(31, page.RecordCount);
            Assert.Equal(2, page.TotalPages);
            Assert.Equal(6, page.LogEntries.Count);
            Assert.True(page.HasEntries);
            Assert.Equal("Confirm selected", page.DeleteLogMessage);
            // Searching "annual" finds the 30 rows for the "Annual brochure" media, so the search
            // covers the looked-up media name.
            Assert.Equal(30, controller.GetAll("annual", 1).RecordCount);
            Assert.Equal("/media/4002/it's.jpg", controller.GetAll("127.0.0.9", 1).LogEntries.Single().Path);

            HostFixture.SetSetting("/mediaProtect/settings/log/@csvDelimiter", ";");
            HostFixture.SetSetting("/mediaProtect/settings/log/@csvStringIndicator", "'");
            try
            {
                // With ";" as the delimiter and "'" as the string indicator, the export starts
                // with a quoted header row and has one line per log row, so 1 + 31 = 32 lines.
                var export = controller.Export();
                var lines = export.Content.ReadAsStringAsync().Result.Split(new[] { Environment.NewLine }, StringSplitOptions.RemoveEmptyEntries);
                Assert.Equal("MediaProtect_Log.csv", export.Content.Headers.GetValues("x-filename").Single());
                Assert.Equal("'LogId';'MediaId';'Path';'MediaName';'Protected';'UserName';'UserIP';'LogDateTime';'FormattedDateTime'", lines[0]);
                Assert.Equal(32, lines.Length);
                // The apostrophe in the path is doubled inside the indicators. The empty media
                // name is written with no indicators, while the empty user name is written as ''.
                Assert.Contains(lines, l => l.Contains(";0;'/media/4002/it''s.jpg';;False;'';'127.0.0.9';"));
            }
            finally
            {
                HostFixture.SetSetting("/mediaProtect/settings/log/@csvDelimiter", ",");
                HostFixture.SetSetting("/mediaProtect/settings/log/@csvStringIndicator", "\"");
            }

            controller.ClearLog();
            Assert.Equal(0, controller.GetAll(null, 1).RecordCount);
        }

        [Fact]
        public void IndexerReportsStatusRebuildsAndReindexes()
        {
            // The index table is emptied directly so that Status reports the empty-index message;
            // this host expects a license error and no trial mode.
            ApplicationContext.Current.DatabaseContext.Database.Execute("DELETE FROM MediaProtectIndex");
            var controller = new MediaProtectIndexApiController();
            var status = controller.Status();
            Assert.Equal("The index is empty. Rebuild it to index the media.", status.IndexStatusMessage);
            Assert.True(status.LicenseError);
            Assert.False(status.TrialMode);

            var folder = HostFixture.CreateMedia("Indexer folder");
            var file = HostFixture.CreateMedia("Indexer file", folder.Id, "/media/5001/x.png");
            // Rebuild returns a fresh status whose message begins with the current index count,
            // and the new file's folder is now mapped to its node.
            status = controller.Rebuild();
            Assert.StartsWith(string.Format("The index holds {0} media items. Last updated: ", IndexHelper.GetIndexCount()), status.IndexStatusMessage);
            Assert.Equal("Re-index media status", status.ReindexStatusHeader);
            Assert.NotEmpty(status.ReindexStatusMessage);
            Assert.Equal(file.Id, IndexHelper.GetNodeIdByMediaFolder("/media/5001/"));

            IndexHelper.RemoveNode(file.Id);
            // ReIndex on the folder restores the entry that was removed for its child file.
            controller.ReIndex(folder.Id);
            Assert.Equal(file.Id, IndexHelper.GetNodeIdByMediaFolder("/media/5001/"));
        }

        [Fact]
        public void LocalizationGivesTheTextsOfALocaleOrOfTheUsersLanguage()
        {
            var controller = new MediaProtectLocalizationApiController();
            // Local helper that picks the DialogSave text out of a resource model.
            string Save(Resources.Model.ResourceModel model) => model.Items.Single(i => i.Key == "DialogSave").Value;
            Assert.Equal("Opslaan", Save(controller.Initialize("nl")));
            Assert.Equal("Speichern", Save(controller.Initialize("de")));
            Assert.Equal("Save", Save(controller.Initialize("en")));

            ApplicationContext.Current.Services.UserService.CreateUser("editor-de", "secret", "de");
            HostFixture.SignIn("editor-de", backOffice: true);
            // Without a locale, Initialize takes the language of the signed-in back-office user,
            // here "de".
            var model = controller.Initialize();
            Assert.Equal("de", model.Locale);
            Assert.Equal("Speichern", Save(model));
        }
    }
}
