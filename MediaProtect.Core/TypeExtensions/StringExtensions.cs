using System.Collections.Generic;
using System.Linq;
using Umbraco.Core;

namespace MediaProtect.Core.TypeExtensions
{
    /// <summary>
    /// Extension methods which are operating in the context of the string class
    /// </summary>
    public static class StringExtensions
    {
        /// <summary>
        /// Convert an object to its string representation
        /// </summary>
        /// <param name="o">The object value</param>
        /// <returns>The converted string</returns>
        public static string AsString(this object o)
        {
            return string.Format("{0}", o);
        }

        /// <summary>
        /// Returns null when the trimmed string equals the value to ignore
        /// </summary>
        /// <param name="value">The string value</param>
        /// <param name="valueToIgnore">The value to ignore</param>
        /// <returns>The converted string</returns>
        public static string AsNullForValue(this string value, string valueToIgnore)
        {
            // Only the comparison uses the trimmed value. A string that does not match is returned
            // untrimmed, and null stays null.
            if (value != null && value.Trim() == valueToIgnore)
            {
                value = null;
            }
            return value;
        }

        /// <summary>
        /// Convert a string to a boolean (Universal)
        /// </summary>
        /// <param name="value">The string value</param>
        /// <returns>The converted boolean</returns>
        public static bool? ToBoolean(this string value)
        {
            bool boolVal;
            // bool.TryParse accepts "true" and "false" in any letter case, with surrounding
            // spaces. Anything else, including "1" and null, gives null rather than false.
            if (bool.TryParse(value, out boolVal)) return boolVal;

            return null;
        }

        /// <summary>
        /// Convert a string to a nullable Int32 value (Universal)
        /// </summary>
        /// <param name="value">The string value</param>
        /// <returns>The converted int</returns>
        public static int? ToNullableInt(this string value)
        {
            int intVal;
            // Text that is not a number, is out of Int32 range, or is null gives null.
            if (int.TryParse(value, out intVal)) return intVal;

            return null;
        }

         /// <summary>
        /// Convert a string to a Int32 value. When null it will fallback to 0 (Universal)
        /// </summary>
        /// <param name="value">The string value</param>
        /// <returns>The converted int</returns>
        public static int ToInt(this string value)
        {
            int intVal;
             // A failed parse leaves intVal at 0, so "abc", null and "0" all return 0.
             int.TryParse(value, out intVal);
             return intVal;
        }

        /// <summary>
        /// Explode the string by comma and convert the values to a List of type
        /// </summary>
        /// <param name="value">The comma seperated value</param>
        /// <returns>The converted list</returns>
        public static List<string> ToList(this string value)
        {
            var resultList = new List<string>();
            if (!string.IsNullOrEmpty(value))
            {
                // Each part is trimmed, and empty parts are kept, so "a, ,b" gives "a", "", "b".
                // Null or empty input gives an empty list.
                resultList.AddRange(value.Split(',').Select(id => id.Trim()));
            }
            return resultList;
        }
    }
}
