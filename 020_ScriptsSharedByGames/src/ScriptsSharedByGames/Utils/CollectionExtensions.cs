using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace ScriptsSharedByGames.Utils
{
    public static class CollectionExtensions
    {
        public static bool In<T>(this T item, IEnumerable<T> collection)
        {
            return collection != null && collection.Contains(item);
        }

        /// <summary>
        /// The items joined by the separator; a nested collection prints as [a, b]. null prints as
        /// "null".
        /// </summary>
        public static string Print<T>(this IEnumerable<T> items, string separator = ", ")
        {
            return items == null ? "null" : string.Join(separator, items.Select(item => PrintItem(item)));
        }

        private static string PrintItem(object item)
        {
            if (item is IEnumerable nested && !(item is string))
                return "[" + nested.Cast<object>().Print() + "]";
            return item?.ToString() ?? "null";
        }
    }
}
