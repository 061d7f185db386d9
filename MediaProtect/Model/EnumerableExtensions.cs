using System.Collections.Generic;
using System.Linq;

namespace MediaProtect.Model
{
    /// <summary>
    /// Extension methods for the sequences of the models
    /// </summary>
    public static class EnumerableExtensions
    {
        /// <summary>
        /// Checks that the sequence is not null and not empty
        /// </summary>
        public static bool HasItems<T>(this IEnumerable<T> items)
        {
            return items != null && items.Any();
        }

        /// <summary>
        /// Checks that the sequence is not null and not empty
        /// </summary>
        public static bool AnyAndNotNull<T>(this IEnumerable<T> items)
        {
            return items.HasItems();
        }
    }
}
