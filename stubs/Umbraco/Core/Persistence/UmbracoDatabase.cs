// Stand-in for Umbraco 7's UmbracoDatabase (a PetaPoco database): the calls the plug-in makes,
// mapped through the persistence attributes onto MariaDB with MySqlConnector.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Text.RegularExpressions;
using MySqlConnector;
using Umbraco.Core.Persistence.DatabaseAnnotations;

namespace Umbraco.Core.Persistence
{
    public class UmbracoDatabase
    {
        private readonly string _connectionString;

        public UmbracoDatabase(string connectionString)
        {
            _connectionString = connectionString;
        }

        public int Execute(string sql, params object[] args)
        {
            using (var connection = Open())
            using (var command = CreateCommand(connection, sql, args))
            {
                return command.ExecuteNonQuery();
            }
        }

        public T ExecuteScalar<T>(string sql, params object[] args)
        {
            using (var connection = Open())
            using (var command = CreateCommand(connection, sql, args))
            {
                return (T)ConvertValue(command.ExecuteScalar(), typeof(T));
            }
        }

        public List<T> Fetch<T>(string sql, params object[] args)
        {
            return Query<T>(sql, args).ToList();
        }

        /// <summary>Rows are read when the result is enumerated.</summary>
        public IEnumerable<T> Query<T>(string sql, params object[] args)
        {
            // Unlike PetaPoco, SQL that does not begin with SELECT gets no automatic SELECT ...
            // FROM prefix built from the poco's table.
            using (var connection = Open())
            using (var command = CreateCommand(connection, sql, args))
            using (var reader = command.ExecuteReader())
            {
                var table = PocoTable.For(typeof(T));
                while (reader.Read())
                {
                    if (table == null)
                    {
                        yield return (T)ConvertValue(reader.GetValue(0), typeof(T));
                        continue;
                    }
                    var poco = Activator.CreateInstance<T>();
                    for (var i = 0; i < reader.FieldCount; i++)
                    {
                        var column = table.Find(reader.GetName(i));
                        if (column != null && column.Property.CanWrite)
                        {
                            column.Property.SetValue(poco, ConvertValue(reader.GetValue(i), column.Property.PropertyType));
                        }
                    }
                    yield return poco;
                }
            }
        }

        public T SingleOrDefault<T>(string sql, params object[] args)
        {
            return Query<T>(sql, args).Take(2).SingleOrDefault();
        }

        public T FirstOrDefault<T>(string sql, params object[] args)
        {
            return Query<T>(sql, args).FirstOrDefault();
        }

        /// <summary>Inserts the row; an auto-increment key is filled back into the poco.</summary>
        public object Insert(object poco)
        {
            var table = PocoTable.For(poco.GetType());
            var columns = table.Columns.Where(c => !c.IsResult && !(c == table.Key && table.AutoIncrement)).ToList();
            var sql = string.Format("INSERT INTO {0} ({1}) VALUES ({2})", table.Name,
                string.Join(", ", columns.Select(c => c.Name)), string.Join(", ", columns.Select((c, i) => "@" + i)));
            using (var connection = Open())
            using (var command = CreateCommand(connection, sql, columns.Select(c => c.Property.GetValue(poco)).ToArray()))
            {
                command.ExecuteNonQuery();
                if (!table.AutoIncrement)
                {
                    return table.Key.Property.GetValue(poco);
                }
                var id = ConvertValue(command.LastInsertedId, table.Key.Property.PropertyType);
                table.Key.Property.SetValue(poco, id);
                return id;
            }
        }

        public int Update(object poco)
        {
            var table = PocoTable.For(poco.GetType());
            var columns = table.Columns.Where(c => !c.IsResult && c != table.Key).ToList();
            var sql = string.Format("UPDATE {0} SET {1} WHERE {2} = @{3}", table.Name,
                string.Join(", ", columns.Select((c, i) => c.Name + " = @" + i)), table.Key.Name, columns.Count);
            var args = columns.Select(c => c.Property.GetValue(poco)).Concat(new[] { table.Key.Property.GetValue(poco) });
            return Execute(sql, args.ToArray());
        }

        public int Delete(object poco)
        {
            var table = PocoTable.For(poco.GetType());
            return Execute(string.Format("DELETE FROM {0} WHERE {1} = @0", table.Name, table.Key.Name), table.Key.Property.GetValue(poco));
        }

        /// <summary>A poco whose key still has its default value is inserted, any other is updated.</summary>
        public void Save(object poco)
        {
            var table = PocoTable.For(poco.GetType());
            var key = table.Key.Property.GetValue(poco);
            if (key == null || key.Equals(Activator.CreateInstance(table.Key.Property.PropertyType)))
            {
                Insert(poco);
            }
            else
            {
                Update(poco);
            }
        }

        private MySqlConnection Open()
        {
            var connection = new MySqlConnection(_connectionString);
            connection.Open();
            return connection;
        }

        /// <summary>PetaPoco-style arguments: @0, @1, ... stand for args[0], args[1], ...</summary>
        private static MySqlCommand CreateCommand(MySqlConnection connection, string sql, object[] args)
        {
            var command = connection.CreateCommand();
            // Only numbered placeholders such as @0 and @1 are rewritten, whereas PetaPoco also
            // takes @name placeholders read from the properties of an argument object and expands
            // an enumerable argument into a list for IN (...).
            command.CommandText = Regex.Replace(sql, @"@(\d+)", "@p$1");
            for (var i = 0; i < args.Length; i++)
            {
                command.Parameters.AddWithValue("@p" + i, args[i] is Guid ? args[i].ToString() : args[i] ?? DBNull.Value);
            }
            return command;
        }

        internal static object ConvertValue(object value, Type type)
        {
            var target = Nullable.GetUnderlyingType(type) ?? type;
            if (value == null || value is DBNull)
            {
                return type.IsValueType && Nullable.GetUnderlyingType(type) == null ? Activator.CreateInstance(type) : null;
            }
            if (target.IsInstanceOfType(value))
            {
                return value;
            }
            if (target == typeof(Guid))
            {
                return Guid.Parse(value.ToString());
            }
            return System.Convert.ChangeType(value, target);
        }
    }

    /// <summary>The mapping of a poco type onto its table, read from its attributes.</summary>
    internal class PocoTable
    {
        private static readonly Dictionary<Type, PocoTable> Tables = new Dictionary<Type, PocoTable>();

        public string Name;
        public List<PocoColumn> Columns;
        public PocoColumn Key;
        public bool AutoIncrement;

        /// <summary>Null for a scalar type such as int, string, DateTime or Guid.</summary>
        public static PocoTable For(Type type)
        {
            if (type.IsPrimitive || type.IsValueType || type == typeof(string))
            {
                return null;
            }
            lock (Tables)
            {
                PocoTable table;
                if (!Tables.TryGetValue(type, out table))
                {
                    table = new PocoTable(type);
                    Tables[type] = table;
                }
                return table;
            }
        }

        private PocoTable(Type type)
        {
            var explicitColumns = type.GetCustomAttribute<ExplicitColumnsAttribute>() != null;
            Name = type.GetCustomAttribute<TableNameAttribute>()?.Value ?? type.Name;
            Columns = new List<PocoColumn>();
            // Every public instance property becomes a column unless ExplicitColumns is set, and
            // PetaPoco's Ignore attribute has no effect here, so a property marked with it is
            // still mapped.
            foreach (var property in type.GetProperties(BindingFlags.Public | BindingFlags.Instance))
            {
                var column = property.GetCustomAttribute<ColumnAttribute>();
                if (column == null && explicitColumns)
                {
                    continue;
                }
                Columns.Add(new PocoColumn
                {
                    Name = column?.Name ?? property.Name,
                    Property = property,
                    IsResult = column is ResultColumnAttribute,
                });
            }
            var keyName = type.GetCustomAttribute<PrimaryKeyAttribute>()?.Value ?? "Id";
            Key = Find(keyName);
            // AutoIncrement is read from the key property's PrimaryKeyColumn attribute, whereas
            // PetaPoco reads it from the class's PrimaryKey attribute, where it defaults to true.
            AutoIncrement = Key?.Property.GetCustomAttribute<PrimaryKeyColumnAttribute>()?.AutoIncrement ?? false;
        }

        public PocoColumn Find(string name)
        {
            return Columns.FirstOrDefault(c => string.Equals(c.Name, name, StringComparison.OrdinalIgnoreCase));
        }
    }

    internal class PocoColumn
    {
        public string Name;
        public PropertyInfo Property;
        public bool IsResult;
    }
}
