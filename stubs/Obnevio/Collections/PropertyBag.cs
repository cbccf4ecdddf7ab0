// Stands in for the maker's general library: Obnevio.Collections.PropertyBag, values kept by string key;
// derived classes hear of each key added.
using System.Collections.Generic;

namespace Obnevio.Collections
{
    public class PropertyBag
    {
        private readonly Dictionary<string, object> values = new Dictionary<string, object>();

        public object this[string key]
        {
            get
            {
                object value;
                return values.TryGetValue(key, out value) ? value : null;
            }
            set
            {
                bool added = !values.ContainsKey(key);
                values[key] = value;
                if (added)
                {
                    OnPropertyAdded(key, value);
                }
            }
        }

        public bool ContainsKey(string key)
        {
            return values.ContainsKey(key);
        }

        public bool TryGetValue<T>(string key, out T value)
        {
            object stored;
            if (values.TryGetValue(key, out stored) && stored is T)
            {
                value = (T)stored;
                return true;
            }
            value = default(T);
            return false;
        }

        public bool Remove(string key)
        {
            return values.Remove(key);
        }

        protected virtual void OnPropertyAdded(string key, object value)
        {
        }
    }
}
