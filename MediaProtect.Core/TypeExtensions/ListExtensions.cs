using System.Collections.Generic;
using System.Linq;
using System.Text;
using Umbraco.Core;

namespace MediaProtect.Core.TypeExtensions
{
    /// <summary>
    /// Extension methods which are operating in the context of the List class
    /// </summary>
    public static class ListExtensions
    {
        /// <summary>
        /// Convert a List of integers to a comma seprated string
        /// </summary>
        /// <param name="items">The items to convert</param>
        /// <returns>A comma seperated string</returns>
        public static string ToCsv(this IEnumerable<int> items)
        {
            var sb = new StringBuilder();
            foreach (var item in items)
            {
                // Integers are joined with no spaces, so 1, 2, 3 becomes "1,2,3". A null sequence
                // throws here, unlike the string overload.
                sb.AddCommaSeperatedString(item.AsString());
            }

            return sb.ToString();
        }

        /// <summary>
        /// Convert a List of strings to a comma seprated string
        /// </summary>
        /// <param name="items">The items to convert</param>
        /// <returns>A comma seperated string</returns>
        public static string ToCsv(this IEnumerable<string> items)
        {
            var sb = new StringBuilder();
            // A null list gives an empty string, and so does an empty list.
            if (items != null)
            {
                foreach (var item in items)
                {
                    sb.AddCommaSeperatedString(item);
                }
            }

            return sb.ToString();
        }

        /// <summary>
        /// Adds a item to a list and ensures that a item exists only once in a list
        /// </summary>
        /// <param name="items">The parent list where the item should be added</param>
        /// <param name="itemToAdd">The item which should be added</param>
        public static void AddUniqueItem(this List<string> items, string itemToAdd)
        {
            // Matching is ordinal and case-sensitive, so "Admin" and "admin" are both kept.
            if (!items.Any(x => x == itemToAdd))
            {
                items.Add(itemToAdd);
            }     
        }

        /// <summary>
        /// Removes a item from a list
        /// </summary>
        /// <param name="items">The parent list where the item should be removed</param>
        /// <param name="itemToRemove">The item which should be removed</param>
        /// <returns>The modified list</returns>
        public static List<string> RemoveItem(this List<string> items, string itemToRemove)
        {
            // This returns a new list with every match removed and leaves the original list
            // unchanged. Callers must use the returned list.
            return items.Where(x => x != itemToRemove).ToList();
        }
    }
}
