// Stand-in for Umbraco 7's migrations: the runner runs the [Migration] classes of a product between
// two versions and records the target version in umbracoMigration.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using Semver;
using Umbraco.Core.IO;
using Umbraco.Core.Logging;
using Umbraco.Core.Persistence.SqlSyntax;
using Umbraco.Core.Services;

namespace Umbraco.Core.Persistence.SqlSyntax
{
    public interface ISqlSyntaxProvider
    {
    }

    /// <summary>
    /// Both are empty here, whereas Umbraco 7's syntax providers format SQL statements for their
    /// database.
    /// </summary>
    public class MySqlSyntaxProvider : ISqlSyntaxProvider
    {
    }
}

namespace Umbraco.Core.Persistence.Migrations
{
    [AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
    public class MigrationAttribute : Attribute
    {
        public MigrationAttribute(string targetVersion, int sortOrder, string product)
        {
            TargetVersion = SemVersion.Parse(targetVersion, SemVersionStyles.Any);
            SortOrder = sortOrder;
            ProductName = product;
        }

        public SemVersion TargetVersion { get; private set; }
        public int SortOrder { get; private set; }
        public string ProductName { get; private set; }
    }

    /// <summary>
    /// Unlike Umbraco 7's, this base gives migrations no Create, Alter, Delete, Insert or Execute
    /// builders, so Up and Down must do their own work.
    /// </summary>
    public abstract class MigrationBase
    {
        protected MigrationBase(ISqlSyntaxProvider sqlSyntax, ILogger logger)
        {
            SqlSyntax = sqlSyntax;
            Logger = logger;
        }

        public ISqlSyntaxProvider SqlSyntax { get; private set; }
        public ILogger Logger { get; private set; }

        public abstract void Up();
        public abstract void Down();
    }

    public class MigrationRunner
    {
        private readonly IMigrationEntryService _migrationEntryService;
        private readonly ILogger _logger;
        private readonly SemVersion _currentVersion;
        private readonly SemVersion _targetVersion;
        private readonly string _productName;

        public MigrationRunner(IMigrationEntryService migrationEntryService, ILogger logger, SemVersion currentVersion, SemVersion targetVersion, string productName)
        {
            _migrationEntryService = migrationEntryService;
            _logger = logger;
            _currentVersion = currentVersion;
            _targetVersion = targetVersion;
            _productName = productName;
        }

        /// <summary>
        /// Upgrading runs Up of the migrations above the current version up to the target, in
        /// version and sort order; downgrading runs Down of those above the target, in reverse.
        /// </summary>
        public bool Execute(UmbracoDatabase database, bool isUpgrade = true)
        {
            var low = isUpgrade ? _currentVersion : _targetVersion;
            var high = isUpgrade ? _targetVersion : _currentVersion;
            var migrations = UmbracoApplicationBase.FindTypes<MigrationBase>(IOHelper.Root)
                .SelectMany(t => t.GetCustomAttributes<MigrationAttribute>().Where(a => a.ProductName == _productName).Select(a => new { Type = t, Attribute = a }))
                .Where(m => SemVersion.ComparePrecedence(m.Attribute.TargetVersion, low) > 0 && SemVersion.ComparePrecedence(m.Attribute.TargetVersion, high) <= 0)
                .OrderBy(m => m.Attribute.TargetVersion, SemVersion.PrecedenceComparer).ThenBy(m => m.Attribute.SortOrder)
                .ToList();
            if (!isUpgrade)
            {
                migrations.Reverse();
            }
            // Each Up or Down is called directly, with no transaction around the run. Umbraco 7's
            // runner collects the expressions migrations build and runs them in one transaction.
            foreach (var migration in migrations)
            {
                // The syntax provider is always a MySqlSyntaxProvider here, whatever the database,
                // and each migration type needs a constructor taking that provider and a logger.
                var instance = (MigrationBase)Activator.CreateInstance(migration.Type, new MySqlSyntaxProvider(), _logger);
                _logger.Info(typeof(MigrationRunner), string.Format("{0} {1} ({2})", isUpgrade ? "Up" : "Down", migration.Type.FullName, migration.Attribute.TargetVersion));
                if (isUpgrade)
                {
                    instance.Up();
                }
                else
                {
                    instance.Down();
                }
            }
            _migrationEntryService.CreateEntry(_productName, _targetVersion);
            return true;
        }
    }
}

namespace Umbraco.Core.Services
{
    public interface IMigrationEntry
    {
        string MigrationName { get; }
        SemVersion Version { get; }
    }

    public interface IMigrationEntryService
    {
        IEnumerable<IMigrationEntry> GetAll(string migrationName);
        IMigrationEntry CreateEntry(string migrationName, SemVersion version);
    }

    public class MigrationEntry : IMigrationEntry
    {
        public string MigrationName { get; set; }
        public SemVersion Version { get; set; }
    }

    public class MigrationEntryService : IMigrationEntryService
    {
        private readonly Persistence.UmbracoDatabase _database;

        public MigrationEntryService(Persistence.UmbracoDatabase database)
        {
            _database = database;
        }

        public IEnumerable<IMigrationEntry> GetAll(string migrationName)
        {
            return _database.Fetch<string>("SELECT version FROM umbracoMigration WHERE name = @0", migrationName)
                .Select(v => new MigrationEntry { MigrationName = migrationName, Version = SemVersion.Parse(v, SemVersionStyles.Any) }).ToList();
        }

        public IMigrationEntry CreateEntry(string migrationName, SemVersion version)
        {
            _database.Execute("INSERT INTO umbracoMigration (name, version, createDate) VALUES (@0, @1, @2)", migrationName, version.ToString(), DateTime.Now);
            return new MigrationEntry { MigrationName = migrationName, Version = version };
        }
    }
}
