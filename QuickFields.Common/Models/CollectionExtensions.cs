using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace Obnevio.QuickFields.Models
{
    public static class CollectionExtensions
    {
        /// <summary>
        /// Whether both sequences hold the same items, in any order (each item matched once). Items
        /// that are lists are compared item by item, in order, or in any order with sortLists.
        /// </summary>
        public static bool HasSameContents<T>(this IEnumerable<T> first, IEnumerable<T> second, bool sortLists = false, Func<T, T, bool> equals = null)
        {
            if (first == null || second == null)
            {
                return first == null && second == null;
            }

            Func<T, T, bool> areEqual = equals ?? ((a, b) => ItemsEqual(a, b, sortLists));
            List<T> remaining = second.ToList();
            foreach (T item in first)
            {
                int index = remaining.FindIndex(other => areEqual(item, other));
                if (index < 0)
                {
                    return false;
                }
                remaining.RemoveAt(index);
            }
            return remaining.Count == 0;
        }

        private static bool ItemsEqual(object a, object b, bool sortLists)
        {
            if (a is IEnumerable && b is IEnumerable && !(a is string) && !(b is string))
            {
                List<object> left = ((IEnumerable)a).Cast<object>().ToList();
                List<object> right = ((IEnumerable)b).Cast<object>().ToList();
                return sortLists
                    ? left.HasSameContents(right, true)
                    : left.Count == right.Count && left.Zip(right, (x, y) => ItemsEqual(x, y, false)).All(r => r);
            }
            return Equals(a, b);
        }
    }
}
