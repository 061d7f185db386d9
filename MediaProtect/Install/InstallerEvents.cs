/*
 * On application start, compares the highest migration version recorded for the MediaProtect
 * product with the assembly's version. When they differ, it runs the Umbraco migrations between
 * the two against the database. Failures are logged rather than thrown, so startup continues.
 */
namespace MediaProtect.Install
{
    using MediaProtect.Core.Helpers;
    using System;
    using System.Linq;
    using System.Web;
    using Semver;
    using global::Umbraco.Core;
    using global::Umbraco.Core.Persistence.Migrations;

    public class InstallerEvents : global::Umbraco.Core.ApplicationEventHandler
    {
        protected override void ApplicationStarted(global::Umbraco.Core.UmbracoApplicationBase umbracoApplication, global::Umbraco.Core.ApplicationContext applicationContext)
        {
            Update();
        }

        private static void Update()
        {
            //Update
            var seedVersion = new SemVersion(0, 0, 0);
            // Sorting by SemVersion precedence picks the newest entry: with 1.0.0 and 2.1.0
            // recorded, the seed becomes 2.1.0, and with no entries it stays 0.0.0.
            var dbVersion = ApplicationContext.Current.Services.MigrationEntryService.GetAll(MediaProtect.Constants.MigrationsProductName).OrderByDescending(x => x.Version, SemVersion.PrecedenceComparer).FirstOrDefault();
            if (dbVersion != null)
            {
                seedVersion = dbVersion.Version;
            }
            var pluginVersion = typeof(InstallerEvents).Assembly.GetName().Version;
            var mediaProtectVersion = new SemVersion(pluginVersion.Major, pluginVersion.Minor, pluginVersion.Build);

            // we don't need to migrate anything
            if (mediaProtectVersion == seedVersion)
            {
                return;
            }

            var migrationRunner = new MigrationRunner(ApplicationContext.Current.Services.MigrationEntryService, ApplicationContext.Current.ProfilingLogger.Logger, seedVersion,
                mediaProtectVersion, MediaProtect.Constants.MigrationsProductName);

            try
            {
                migrationRunner.Execute(ApplicationContext.Current.DatabaseContext.Database, true);
            }
            catch (HttpException)
            {
            }
            catch (Exception e)
            {
                LogHelper.LogError<InstallerEvents>("Error while trying to run Umbraco Migration", e);
            }
        }
    }
}
