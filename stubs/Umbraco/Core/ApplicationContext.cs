// Stand-in for Umbraco 7's application context and boot: the database, the services, the logger,
// the host's own tables, and the ApplicationEventHandlers of the site's assemblies.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Xml;
using Umbraco.Core.IO;
using Umbraco.Core.Logging;
using Umbraco.Core.Persistence;
using Umbraco.Core.Services;

namespace Umbraco.Core
{
    public class ApplicationContext
    {
        public ApplicationContext(DatabaseContext databaseContext, ServiceContext services, ProfilingLogger profilingLogger)
        {
            DatabaseContext = databaseContext;
            Services = services;
            ProfilingLogger = profilingLogger;
        }

        public static ApplicationContext Current { get; internal set; }

        public DatabaseContext DatabaseContext { get; private set; }
        public ServiceContext Services { get; private set; }
        public ProfilingLogger ProfilingLogger { get; private set; }
    }

    public class DatabaseContext
    {
        public DatabaseContext(UmbracoDatabase database)
        {
            Database = database;
        }

        public UmbracoDatabase Database { get; private set; }
    }

    public class ProfilingLogger
    {
        public ProfilingLogger(ILogger logger)
        {
            Logger = logger;
        }

        public ILogger Logger { get; private set; }
    }

    /// <summary>Plug-ins subclass it; the host calls ApplicationStarted once the application has booted.</summary>
    public abstract class ApplicationEventHandler
    {
        /// <summary>
        /// Only ApplicationStarted is ever called in this stub. Umbraco 7 also calls
        /// ApplicationInitialized and then ApplicationStarting before it, and its
        /// ApplicationEventHandler has overrides for those steps.
        /// </summary>
        protected virtual void ApplicationStarted(UmbracoApplicationBase umbracoApplication, ApplicationContext applicationContext)
        {
        }

        public void OnApplicationStarted(UmbracoApplicationBase umbracoApplication, ApplicationContext applicationContext)
        {
            ApplicationStarted(umbracoApplication, applicationContext);
        }
    }

    /// <summary>The site's Global.asax inherits this; Boot also runs without a web request.</summary>
    public class UmbracoApplicationBase : System.Web.HttpApplication
    {
        /// <summary>
        /// This stub creates these MySQL tables on every boot if they are missing. Umbraco 7 does
        /// not build its database schema at startup; its install step does that.
        /// </summary>
        private const string HostSchema = @"
CREATE TABLE IF NOT EXISTS umbracoNode (id INT NOT NULL AUTO_INCREMENT PRIMARY KEY, uniqueID CHAR(36) NOT NULL, parentID INT NOT NULL,
  path VARCHAR(255) NOT NULL, text VARCHAR(255) NULL, trashed TINYINT(1) NOT NULL DEFAULT 0, nodeObjectType CHAR(36) NULL) AUTO_INCREMENT = 1050;
CREATE TABLE IF NOT EXISTS hostProperty (nodeId INT NOT NULL, alias VARCHAR(255) NOT NULL, value TEXT NULL, PRIMARY KEY (nodeId, alias));
INSERT IGNORE INTO umbracoNode (id, uniqueID, parentID, path, text, trashed) VALUES (-1, UUID(), -1, '-1', 'Root', 0), (-21, UUID(), -1, '-1,-21', 'Recycle Bin', 0);
CREATE TABLE IF NOT EXISTS hostMemberType (alias VARCHAR(255) NOT NULL PRIMARY KEY, name VARCHAR(255) NOT NULL);
INSERT IGNORE INTO hostMemberType (alias, name) VALUES ('Member', 'Member');
CREATE TABLE IF NOT EXISTS hostMember (id INT NOT NULL AUTO_INCREMENT PRIMARY KEY, loginName VARCHAR(255) NOT NULL UNIQUE, email VARCHAR(255) NULL,
  name VARCHAR(255) NULL, password VARCHAR(255) NULL, memberType VARCHAR(255) NOT NULL);
CREATE TABLE IF NOT EXISTS hostRole (name VARCHAR(255) NOT NULL PRIMARY KEY);
CREATE TABLE IF NOT EXISTS hostMemberRole (memberId INT NOT NULL, role VARCHAR(255) NOT NULL, PRIMARY KEY (memberId, role));
CREATE TABLE IF NOT EXISTS umbracoUser (id INT NOT NULL AUTO_INCREMENT PRIMARY KEY, userLogin VARCHAR(255) NOT NULL UNIQUE, userPassword VARCHAR(255) NULL,
  userLanguage VARCHAR(10) NOT NULL DEFAULT 'en');
CREATE TABLE IF NOT EXISTS hostAccess (nodeId INT NOT NULL PRIMARY KEY, loginNodeId INT NOT NULL, noAccessNodeId INT NOT NULL);
CREATE TABLE IF NOT EXISTS hostAccessRule (nodeId INT NOT NULL, ruleType VARCHAR(255) NOT NULL, ruleValue VARCHAR(255) NOT NULL);
CREATE TABLE IF NOT EXISTS umbracoMigration (id INT NOT NULL AUTO_INCREMENT PRIMARY KEY, name VARCHAR(255) NOT NULL, version VARCHAR(50) NOT NULL, createDate DATETIME NOT NULL);";

        protected void Application_Start(object sender, EventArgs e)
        {
            Boot(System.Web.HttpRuntime.AppDomainAppPath, this);
        }

        /// <summary>
        /// Boots the host on a site folder: the connection comes from the environment variable
        /// umbracoDbDSN, else from the site's web.config connection string of that name.
        /// </summary>
        public static ApplicationContext Boot(string siteFolder, UmbracoApplicationBase application = null)
        {
            IOHelper.Root = siteFolder;
            if (!System.Web.Hosting.HostingEnvironment.IsHosted)
            {
                // As ASP.NET hosting would: the application is the site folder at "/".
                AppDomain.CurrentDomain.SetData(".appPath", siteFolder);
                AppDomain.CurrentDomain.SetData(".appVPath", "/");
            }
            // Umbraco 7 itself reads only the umbracoDbDSN connection string in web.config, not an
            // environment variable.
            var database = new UmbracoDatabase(Environment.GetEnvironmentVariable("umbracoDbDSN") ?? ReadConnectionString(siteFolder));
            database.Execute(HostSchema);
            ApplicationContext.Current = new ApplicationContext(new DatabaseContext(database), new ServiceContext(database), new ProfilingLogger(new Logger()));
            Web.UmbracoContext.Current = new Web.UmbracoContext(ApplicationContext.Current);
            if (System.Web.Hosting.HostingEnvironment.IsHosted)
            {
                // The back-office API: umbraco/backoffice/{area}/{controller}/{action}, as [PluginController(area)] names it.
                System.Web.Http.GlobalConfiguration.Configure(config => System.Web.Http.HttpRouteCollectionExtensions.MapHttpRoute(config.Routes, "UmbracoBackOffice", "umbraco/backoffice/{area}/{controller}/{action}"));
            }
            // Each handler type gets a new instance here. Application is null when Boot is called
            // outside Application_Start, whereas Umbraco 7 always passes its running application.
            foreach (var handler in FindTypes<ApplicationEventHandler>(siteFolder))
            {
                ((ApplicationEventHandler)Activator.CreateInstance(handler)).OnApplicationStarted(application, ApplicationContext.Current);
            }
            return ApplicationContext.Current;
        }

        private static readonly Dictionary<Type, List<Type>> FoundTypes = new Dictionary<Type, List<Type>>();

        /// <summary>The concrete subclasses of T in the assemblies of the site's bin folder (or of this program's folder) that use the host.</summary>
        internal static IEnumerable<Type> FindTypes<T>(string siteFolder)
        {
            lock (FoundTypes)
            {
                List<Type> types;
                if (FoundTypes.TryGetValue(typeof(T), out types))
                {
                    return types;
                }
                types = new List<Type>();
                var bin = Path.Combine(siteFolder, "bin");
                var hostName = typeof(UmbracoApplicationBase).Assembly.GetName().Name;
                foreach (var file in Directory.GetFiles(Directory.Exists(bin) ? bin : AppDomain.CurrentDomain.BaseDirectory, "*.dll"))
                {
                    Assembly assembly;
                    try
                    {
                        assembly = Assembly.Load(AssemblyName.GetAssemblyName(file));
                    }
                    catch (BadImageFormatException)
                    {
                        continue;
                    }
                    if (assembly.GetName().Name == hostName || assembly.GetReferencedAssemblies().Any(a => a.Name == hostName))
                    {
                        types.AddRange(assembly.GetTypes().Where(t => typeof(T).IsAssignableFrom(t) && !t.IsAbstract && !t.IsInterface));
                    }
                }
                FoundTypes[typeof(T)] = types;
                return types;
            }
        }

        private static string ReadConnectionString(string siteFolder)
        {
            var webConfig = new XmlDocument();
            webConfig.Load(Path.Combine(siteFolder, "web.config"));
            return webConfig.SelectSingleNode("/configuration/connectionStrings/add[@name='umbracoDbDSN']/@connectionString").Value;
        }
    }
}
