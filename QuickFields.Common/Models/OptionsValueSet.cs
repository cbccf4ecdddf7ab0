/*
 * Keeps option values in one dictionary keyed by a (category, name) pair. Writing adds or replaces
 * a value, and Clone copies every entry into a new set whose values are the same object
 * references.
 */
using System.Collections.Generic;
using System.Linq;

namespace Obnevio.QuickFields.Models
{
    /// <summary>
    /// Option values by category and name; an option it does not hold reads as null.
    /// </summary>
    public class OptionsValueSet
    {
        /// <summary>
        /// KeyValuePair keys compare field by field, so category and name match case-sensitively.
        /// </summary>
        private readonly Dictionary<KeyValuePair<string, string>, object> values = new Dictionary<KeyValuePair<string, string>, object>();

        public object this[string category, string name]
        {
            get
            {
                object value;
                // An absent option and one stored as null both read as null. Contains tells them
                // apart.
                return values.TryGetValue(Key(category, name), out value) ? value : null;
            }
            set
            {
                values[Key(category, name)] = value;
            }
        }

        /// <summary>The (category, name) of every option held.</summary>
        public IEnumerable<KeyValuePair<string, string>> Keys
        {
            // Returns a snapshot list, so a caller can set options while enumerating it.
            get { return values.Keys.ToList(); }
        }

        public bool Contains(string category, string name)
        {
            return values.ContainsKey(Key(category, name));
        }

        public OptionsValueSet Clone()
        {
            var copy = new OptionsValueSet();
            foreach (var entry in values)
            {
                copy.values[entry.Key] = entry.Value;
            }
            return copy;
        }

        private static KeyValuePair<string, string> Key(string category, string name)
        {
            return new KeyValuePair<string, string>(category, name);
        }
    }
}
