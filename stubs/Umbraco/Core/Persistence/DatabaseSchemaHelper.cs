// Stand-in for Umbraco 7's DatabaseSchemaHelper: creates and drops a table from a poco's attributes.
using System;
using System.Linq;
using System.Reflection;
using Umbraco.Core.Persistence.DatabaseAnnotations;

namespace Umbraco.Core.Persistence
{
    public class DatabaseSchemaHelper
    {
        private readonly UmbracoDatabase _database;

        public DatabaseSchemaHelper(UmbracoDatabase database)
        {
            _database = database;
        }

        public bool TableExist(string tableName)
        {
            // This queries the information_schema of the current MySQL or MariaDB database,
            // whereas Umbraco's helper goes through its SQL syntax provider and so works on any
            // engine it supports.
            return _database.ExecuteScalar<int>("SELECT COUNT(*) FROM information_schema.tables WHERE table_schema = DATABASE() AND table_name = @0", tableName) > 0;
        }

        /// <summary>Columns are NOT NULL unless nullable by type or by NullSetting; indexes come from Index attributes.</summary>
        public void CreateTable<T>()
        {
            var table = PocoTable.For(typeof(T));
            var definitions = table.Columns.Where(c => !c.IsResult).Select(c =>
            {
                var type = Nullable.GetUnderlyingType(c.Property.PropertyType) ?? c.Property.PropertyType;
                var nullable = Nullable.GetUnderlyingType(c.Property.PropertyType) != null
                    || c.Property.GetCustomAttribute<NullSettingAttribute>()?.NullSetting == NullSettings.Null;
                var definition = c.Name + " " + SqlType(type) + (nullable ? " NULL" : " NOT NULL");
                if (c == table.Key)
                {
                    definition += (table.AutoIncrement ? " AUTO_INCREMENT" : string.Empty) + " PRIMARY KEY";
                }
                return definition;
            }).ToList();
            definitions.AddRange(table.Columns
                .Select(c => new { c.Name, Index = c.Property.GetCustomAttribute<IndexAttribute>() })
                .Where(i => i.Index != null)
                .Select(i => string.Format("{0}INDEX {1} ({2})", i.Index.IndexType == IndexTypes.UniqueNonClustered ? "UNIQUE " : string.Empty, i.Index.Name ?? "IX_" + i.Name, i.Name)));
            _database.Execute(string.Format("CREATE TABLE {0} ({1})", table.Name, string.Join(", ", definitions)));
        }

        public void DropTable(string tableName)
        {
            _database.Execute("DROP TABLE " + tableName);
        }

        /// <summary>
        /// Any type not listed here becomes VARCHAR(500), and the Length, SpecialDbType, ForeignKey
        /// and Constraint attributes are never read, whereas Umbraco builds its table definition
        /// from them, including foreign keys and column defaults.
        /// </summary>
        private static string SqlType(Type type)
        {
            if (type == typeof(int)) return "INT";
            if (type == typeof(bool)) return "TINYINT(1)";
            if (type == typeof(Guid)) return "CHAR(36)";
            if (type == typeof(DateTime)) return "DATETIME";
            return "VARCHAR(500)";
        }
    }
}
