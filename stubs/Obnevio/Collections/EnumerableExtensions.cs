// Stands in for the maker's general library: Obnevio.Collections extension methods on sequences.
using System;
using System.Collections.Generic;
using System.Linq;

namespace Obnevio.Collections
{
    public static class EnumerableExtensions
    {
        /// <summary>
        /// Whether the sequence holds the text, compared as given.
        /// </summary>
        public static bool Contains(this IEnumerable<string> source, string value, StringComparison comparison)
        {
            return source.Any(item => string.Equals(item, value, comparison));
        }
    }
}
