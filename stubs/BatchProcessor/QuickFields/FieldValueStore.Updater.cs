// Stands in for the batch-processing engine's object model: what the updater add-ins use of a FieldValueStore:
// the fields holding values, deleting, clearing and copying them.
using System;
using System.Collections.Generic;

namespace Obnevio.BatchProcessor.ComponentModel
{
    public partial class FieldValueStore
    {
        public int FieldCount
        {
            get { return values.Count; }
        }

        public IEnumerable<string> FieldNames
        {
            get { return new List<string>(values.Keys); }
        }

        /// <summary>
        /// Names of the fields holding at least one value that is not null or empty.
        /// </summary>
        public IEnumerable<string> GetNonEmptyFields()
        {
            List<string> names = new List<string>();
            foreach (KeyValuePair<string, object[]> entry in values)
            {
                if (Array.Exists(entry.Value, v => v != null && !(v is string s && s.Length == 0)))
                {
                    names.Add(entry.Key);
                }
            }
            return names;
        }

        public void DeleteFieldValue(string fieldName)
        {
            values.Remove(fieldName);
        }

        public void Clear()
        {
            values.Clear();
        }

        public FieldValueStore Copy()
        {
            FieldValueStore copy = new FieldValueStore();
            foreach (KeyValuePair<string, object[]> entry in values)
            {
                copy.values[entry.Key] = (object[])entry.Value.Clone();
            }
            return copy;
        }
    }
}
