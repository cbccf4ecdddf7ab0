// Stands in for the maker's general library: Obnevio.Collections.ReadOnlyDictionary<TKey, TValue>.
using System.Collections.Generic;

namespace Obnevio.Collections
{
    /// <summary>
    /// A read-only view of a dictionary.
    /// </summary>
    public class ReadOnlyDictionary<TKey, TValue> : System.Collections.ObjectModel.ReadOnlyDictionary<TKey, TValue>
    {
        public ReadOnlyDictionary(IDictionary<TKey, TValue> dictionary)
            : base(dictionary)
        {
        }
    }
}
