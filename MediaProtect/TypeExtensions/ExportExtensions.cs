using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Text;

namespace MediaProtect.TypeExtensions
{
    /// <summary>
    /// Extension methods for exporting data
    /// </summary>
    public static class ExportExtensions
    {
        /// <summary>
        /// Converts a sequence to a table with a column per public property and a row per item
        /// </summary>
        public static DataTable ToDataTable<T>(this IEnumerable<T> items)
        {
            var table = new DataTable(typeof(T).Name);
            var properties = typeof(T).GetProperties();
            foreach (var property in properties)
            {
                table.Columns.Add(property.Name, System.Nullable.GetUnderlyingType(property.PropertyType) ?? property.PropertyType);
            }
            foreach (var item in items)
            {
                var row = table.NewRow();
                foreach (var property in properties)
                {
                    row[property.Name] = property.GetValue(item) ?? System.DBNull.Value;
                }
                table.Rows.Add(row);
            }
            return table;
        }

        /// <summary>
        /// Converts a text to a stream of its UTF-8 bytes
        /// </summary>
        public static Stream ToStream(this string value)
        {
            return new MemoryStream(Encoding.UTF8.GetBytes(value));
        }
    }
}
