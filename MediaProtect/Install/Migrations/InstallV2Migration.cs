/*
 * Registers the first MediaProtect migration under version 1.0.0 for the product's migration name.
 * Up runs the CreateDTO installs for the logging, index item and access models, then imports the
 * legacy XML access rules. It next registers the HTTP module, sets
 * runAllManagedModulesForAllRequests to true, adds two dashboards and clears the client dependency
 * cache. Down undoes the DTO, module, dashboard and cache steps.
 */
namespace MediaProtect.Install.Migrations
{
    using MediaProtect.DAL.Model;
    using MediaProtect.DAL.Repository;
    using MediaProtect.Install.InstallerActions;
    using global::Umbraco.Core.Logging;
    using global::Umbraco.Core.Persistence.Migrations;
    using global::Umbraco.Core.Persistence.SqlSyntax;

    /// <summary>
    /// The second argument is the sort order among migrations that share version 1.0.0.
    /// </summary>
    [Migration("1.0.0", 1, Constants.MigrationsProductName)]
    public class InstallV2Migration : MigrationBase
    {
        public InstallV2Migration(ISqlSyntaxProvider sqlSyntax, ILogger logger)
            : base(sqlSyntax, logger)
        {
        }

        public override void Up()
        {
            // Install
            var loggers = new CreateDTO<LoggingModel>();
            loggers.Install();
            var indexItems = new CreateDTO<MediaProtectIndexItem>();
            indexItems.Install();
            var access = new CreateDTO<MediaProtectAccessDTO>();
            access.Install();

            // MigrateAccessXml catches and logs its own errors, so a missing or broken XML file
            // does not stop the module, dashboard and cache steps that follow.
            var migrateMediaAccessXML = new MigrateAccessXml();
            migrateMediaAccessXML.Install();

            //Http Module
            var installer = new InstallHttpModule { Name = "MediaProtect Http Module", TypeName = "MediaProtect.Modules.MediaProtectModule" };
            installer.Install();

            // Sets the attribute to "True" in web.config; SetRunAllManagedModulesForAllRequests
            // decides whether the file is actually rewritten.
            var setrunallmanaged = new SetRunAllManagedModulesForAllRequests { RunAllManagedModulesForAllRequestsValue = true };
            setrunallmanaged.Install();

            //Dashboards
            var dashboard = new InstallDashboardAction { Area = "MediaProtect", SectionAlias = "settings", TabCaption = "Media Protect", TabControl = "/umbraco/plugins/MediaProtect/dashboard/logdashboard.html" };
            dashboard.Install();

            var indexerDashboard = new InstallDashboardAction { Area = "MediaProtect", SectionAlias = "MediaProtect", TabCaption = "Indexer", TabControl = "/umbraco/plugins/MediaProtect/dashboard/indexerdashboard.html" };
            indexerDashboard.Install();

            //Clear Client Cache
            var cacheRefresher = new ClearClientDependencyCache();
            cacheRefresher.Install();
        }

        /// <summary>
        /// Down has no counterpart for the XML import or the web.config attribute, and the
        /// UnInstall methods of both those actions are empty, so those changes remain after Down.
        /// </summary>
        public override void Down()
        {
            // UnInstall
            var loggers = new CreateDTO<LoggingModel>();
            loggers.UnInstall();
            var indexItems = new CreateDTO<MediaProtectIndexItem>();
            indexItems.UnInstall();
            var access = new CreateDTO<MediaProtectAccessDTO>();
            access.UnInstall();

            var installer = new InstallHttpModule { Name = "MediaProtect Http Module", TypeName = "MediaProtect.Modules.MediaProtectModule" };
            installer.UnInstall();

            //Dashboards
            var dashboard = new InstallDashboardAction { Area = "MediaProtect", SectionAlias = "settings", TabCaption = "Media Protect", TabControl = "/umbraco/plugins/MediaProtect/dashboard/logdashboard.html" };
            dashboard.UnInstall();

            var indexerDashboard = new InstallDashboardAction { Area = "MediaProtect", SectionAlias = "MediaProtect", TabCaption = "Indexer", TabControl = "/umbraco/plugins/MediaProtect/dashboard/indexerdashboard.html" };
            indexerDashboard.UnInstall();

            //Clear Client Cache
            var cacheRefresher = new ClearClientDependencyCache();
            cacheRefresher.UnInstall();
        }
    }
}
