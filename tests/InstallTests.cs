/*
 * Checks the plug-in's install as it ran when the host fixture booted, then runs it again on a
 * site made to look like an upgrade from the legacy version. The checks cover the web.config
 * modules, Dashboard.config tabs, the emptied ClientDependency cache, a single migration row for
 * 2.1.0 and the rule copied from the legacy config. Last, the migration's Down and Up are run
 * directly to show that removing and reinstalling touch the same entries and tables.
 */
using System.IO;
using System.Linq;
using System.Xml;
using MediaProtect.Core;
using MediaProtect.DAL.Helpers;
using MediaProtect.Install;
using MediaProtect.Install.Migrations;
using Umbraco.Core;
using Xunit;

namespace MediaProtect.Tests
{
    [Collection("Host")]
    public class InstallTests
    {
        private static XmlDocument Load(string file)
        {
            var document = new XmlDocument();
            document.Load(Path.Combine(HostFixture.SiteFolder, file));
            return document;
        }

        private static int Count(string file, string xpath)
        {
            return Load(file).SelectNodes(xpath).Count;
        }

        private static int MigrationCount()
        {
            // Counts rows recording this plug-in at version 2.1.0; the test expects exactly one
            // after each start.
            return ApplicationContext.Current.DatabaseContext.Database.ExecuteScalar<int>("SELECT COUNT(*) FROM umbracoMigration WHERE name = 'MediaProtect' AND version = '2.1.0'");
        }

        [Fact]
        public void FirstStartInstallsOnceCopiesLegacyRulesAndDownUndoesIt()
        {
            // The module is matched on both its name and type, in the httpModules list and in the
            // system.webServer modules list.
            const string module = "add[@name='MediaProtect Http Module'][@type='MediaProtect.Modules.MediaProtectModule']";
            Assert.Equal(1, Count("web.config", "/configuration/system.web/httpModules/" + module));
            Assert.Equal(1, Count("web.config", "/configuration/system.webServer/modules/" + module));
            Assert.Equal("True", Load("web.config").SelectSingleNode("/configuration/system.webServer/modules/@runAllManagedModulesForAllRequests").Value);
            Assert.Equal(1, Count("config/Dashboard.config", "//section[areas/area='settings']/tab[control='/umbraco/plugins/MediaProtect/dashboard/logdashboard.html']"));
            Assert.Equal(1, Count("config/Dashboard.config", "//section[areas/area='MediaProtect']/tab[control='/umbraco/plugins/MediaProtect/dashboard/indexerdashboard.html']"));
            // The fixture put old.js here before booting, so an empty folder shows the install
            // cleared the cached client files.
            Assert.Empty(Directory.GetFiles(Path.Combine(HostFixture.SiteFolder, "App_Data", "TEMP", "ClientDependency")));
            Assert.Equal(1, MigrationCount());

            // A site upgraded from the legacy version: its rules are in App_Data/Config/MediaProtect.config.
            var folder = HostFixture.CreateMedia("Legacy folder");
            var login = HostFixture.CreatePage("Legacy login");
            var legacyFile = Path.Combine(HostFixture.SiteFolder, "App_Data", "Config", "MediaProtect.config");
            Directory.CreateDirectory(Path.GetDirectoryName(legacyFile));
            // The legacy rule lists two roles separated by a comma and a space and uses the login
            // page for both pages; the assertions below expect the roles back trimmed.
            File.WriteAllText(legacyFile, string.Format("<MediaAccess><ProtectedMedia nodeId=\"{0}\" loginPageId=\"{1}\" errorPageId=\"{1}\" protectChildNodes=\"True\" group=\"Gold, Silver\" user=\"anna\" /></MediaAccess>", folder.Id, login.Id));
            var database = ApplicationContext.Current.DatabaseContext.Database;
            // Without this plug-in's migration rows, the next start treats the site as not yet
            // installed.
            database.Execute("DELETE FROM umbracoMigration WHERE name = 'MediaProtect'");

            new InstallerEvents().OnApplicationStarted(null, ApplicationContext.Current);
            var rule = SingleTon<MediaAccessHelper>.Instance.ReadAccessConfiguration().Single(c => c.NodeId == folder.Id);
            Assert.Equal(new[] { "Gold", "Silver" }, rule.Roles);
            Assert.Equal("anna", rule.Username);
            Assert.True(rule.SimpleProtection);
            Assert.Equal(login.Id, rule.LoginNodeId);
            // After the second install the module and the Indexer tab still appear once, so
            // running it again adds no duplicates.
            Assert.Equal(1, Count("web.config", "/configuration/system.web/httpModules/" + module));
            Assert.Equal(1, Count("config/Dashboard.config", "//tab[@caption='Indexer']"));
            Assert.Equal(1, MigrationCount());

            // The version is recorded, so the next start does nothing.
            SingleTon<MediaAccessHelper>.Instance.Delete(folder.Id);
            new InstallerEvents().OnApplicationStarted(null, ApplicationContext.Current);
            Assert.Null(SingleTon<MediaAccessHelper>.Instance.Single(folder.Id));
            Assert.Equal(1, MigrationCount());
            File.Delete(legacyFile);

            var migration = new InstallV2Migration(null, null);
            migration.Down();
            Assert.Equal(0, Count("web.config", "//add[@name='MediaProtect Http Module']"));
            Assert.Equal(0, Count("config/Dashboard.config", "//tab"));
            // Counting tables by name prefix in the current database shows Down dropped all of the
            // plug-in's tables.
            Assert.Equal(0, database.ExecuteScalar<int>("SELECT COUNT(*) FROM information_schema.tables WHERE table_schema = DATABASE() AND table_name LIKE 'MediaProtect%'"));
            migration.Up();
            Assert.Equal(3, database.ExecuteScalar<int>("SELECT COUNT(*) FROM information_schema.tables WHERE table_schema = DATABASE() AND table_name LIKE 'MediaProtect%'"));
            // Up creates three tables and adds the module again to both web.config module lists.
            Assert.Equal(2, Count("web.config", "//add[@name='MediaProtect Http Module']"));
        }
    }
}
