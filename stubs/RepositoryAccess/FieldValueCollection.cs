// Stands in for the repository SDK's field values of an entry (Obnevio.RepositoryAccess.FieldValueCollection):
// single values or object[] rows for multi-value fields, with the row numbers of multi-value groups.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace Obnevio.RepositoryAccess
{
    public class FieldValueCollection : IEnumerable<KeyValuePair<string, object>>
    {
        private readonly List<string> names = new List<string>();
        private readonly Dictionary<string, object> values = new Dictionary<string, object>(StringComparer.OrdinalIgnoreCase);
        private readonly Dictionary<string, List<int>> rowNumbers = new Dictionary<string, List<int>>(StringComparer.OrdinalIgnoreCase);
        private readonly Dictionary<string, int> groups = new Dictionary<string, int>(StringComparer.OrdinalIgnoreCase);

        public IEnumerable<string> FieldNames => names.ToList();

        public int Count => names.Count;

        /// <summary>Gets (throws for a field not in the collection) or sets (adds when missing) a field's value.</summary>
        public object this[string fieldName]
        {
            get
            {
                Require(fieldName);
                return values[fieldName];
            }
            set
            {
                if (!values.ContainsKey(fieldName))
                {
                    names.Add(fieldName);
                }
                values[fieldName] = value;
            }
        }

        public bool ContainsField(string fieldName)
        {
            return values.ContainsKey(fieldName);
        }

        public void Add(string fieldName, object value)
        {
            if (ContainsField(fieldName))
            {
                throw new DuplicateObjectException("The field '" + fieldName + "' is already in the collection.");
            }
            this[fieldName] = value;
        }

        /// <summary>Adds values after the field's current values.</summary>
        public void AppendValues(string fieldName, object[] newValues)
        {
            var all = new List<object>();
            object current;
            if (values.TryGetValue(fieldName, out current) && current != null)
            {
                if (current is Array array)
                {
                    all.AddRange(array.Cast<object>());
                }
                else
                {
                    all.Add(current);
                }
            }
            all.AddRange(newValues ?? new object[0]);
            this[fieldName] = all.ToArray();
        }

        /// <summary>The 1-based rows of a grouped field's values; null when none were set.</summary>
        public List<int> GetFieldRowNumbers(string fieldName)
        {
            List<int> rows;
            return rowNumbers.TryGetValue(fieldName, out rows) ? rows : null;
        }

        public void SetFieldRowNumbers(string fieldName, List<int> rows)
        {
            Require(fieldName);
            rowNumbers[fieldName] = rows;
        }

        /// <summary>The multi-value group of a field (0: none); throws for a field not in the collection.</summary>
        public int GetFieldGroupId(string fieldName)
        {
            Require(fieldName);
            int group;
            return groups.TryGetValue(fieldName, out group) ? group : 0;
        }

        private void Require(string fieldName)
        {
            if (!values.ContainsKey(fieldName))
            {
                throw new ObjectNotFoundException("The field '" + fieldName + "' is not in the collection.");
            }
        }

        internal void SetFieldGroupId(string fieldName, int group)
        {
            groups[fieldName] = group;
        }

        public IEnumerator<KeyValuePair<string, object>> GetEnumerator()
        {
            return names.Select(n => new KeyValuePair<string, object>(n, values[n])).ToList().GetEnumerator();
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }
    }
}
