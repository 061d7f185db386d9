using System.Collections.Generic;

namespace MediaProtect.Core.TypeExtensions
{
    /// <summary>
    /// Extension methods which are wrapping some additonal functionalites for IEnumerable types
    /// </summary>
    public static class IEnumerableExtenions
    {
        /// <summary>
        /// Convert a single item to a IEnumerable of that type
        /// </summary>
        /// <typeparam name="T">The item type to convert</typeparam>
        /// <param name="item">The item which should be converted</param>
        /// <returns>A IEnumerable representation of the given item</returns>
        public static IEnumerable<T> ToIEnumerable<T>(this T item)
        {
            // Because this is an iterator, nothing runs until the result is enumerated. A null
            // item gives a sequence holding one null, not an empty sequence.
            yield return item;
        }
    }
}
