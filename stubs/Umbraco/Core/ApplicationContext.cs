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
        protected virtual void ApplicationStarted(UmbracoApplicationBase umbracoApplication, ApplicationContext applicationContext)
        {
        }

        internal void OnApplicationStarted(UmbracoApplicationBase umbracoApplication, ApplicationContext applicationContext)
        {
            ApplicationStarted(umbracoApplication, applicationContext);
        }
    }

    /// <summary>The site's Global.asax inherits this; Boot also runs without a web request.</summary>
    public class UmbracoApplicationBase : System.Web.HttpApplication
    {
        private const string HostSchema = @"
CREATE TABLE IF NOT EXISTS umbracoNode (id INT NOT NULL AUTO_INCREMENT PRIMARY KEY, uniqueID CHAR(36) NOT NULL, parentID INT NOT NULL,
  path VARCHAR(255) NOT NULL, text VARCHAR(255) NULL, trashed TINYINT(1) NOT NULL DEFAULT 0, nodeObjectType CHAR(36) NULL) AUTO_INCREMENT = 1050;
CREATE TABLE IF NOT EXISTS hostProperty (nodeId INT NOT NULL, alias VARCHAR(255) NOT NULL, value TEXT NULL, PRIMARY KEY (nodeId, alias));
INSERT IGNORE INTO umbracoNode (id, uniqueID, parentID, path, text, trashed) VALUES (-1, UUID(), -1, '-1', 'Root', 0), (-21, UUID(), -1, '-1,-21', 'Recycle Bin', 0);";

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
            var database = new UmbracoDatabase(Environment.GetEnvironmentVariable("umbracoDbDSN") ?? ReadConnectionString(siteFolder));
            database.Execute(HostSchema);
            ApplicationContext.Current = new ApplicationContext(new DatabaseContext(database), new ServiceContext(database), new ProfilingLogger(new Logger()));
            Web.UmbracoContext.Current = new Web.UmbracoContext(ApplicationContext.Current);
            foreach (var handler in FindTypes<ApplicationEventHandler>(siteFolder))
            {
                ((ApplicationEventHandler)Activator.CreateInstance(handler)).OnApplicationStarted(application, ApplicationContext.Current);
            }
            return ApplicationContext.Current;
        }

        /// <summary>The concrete subclasses of T in the assemblies of the site's bin folder (or of this program's folder) that use the host.</summary>
        internal static IEnumerable<Type> FindTypes<T>(string siteFolder)
        {
            var bin = Path.Combine(siteFolder, "bin");
            var folder = Directory.Exists(bin) ? bin : AppDomain.CurrentDomain.BaseDirectory;
            var hostName = typeof(T).Assembly.GetName().Name;
            foreach (var file in Directory.GetFiles(folder, "*.dll"))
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
                if (assembly.GetReferencedAssemblies().All(a => a.Name != hostName))
                {
                    continue;
                }
                foreach (var type in assembly.GetTypes().Where(t => typeof(T).IsAssignableFrom(t) && !t.IsAbstract && !t.IsInterface))
                {
                    yield return type;
                }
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
