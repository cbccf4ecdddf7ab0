// Stands in for the capture program's document model (Obnevio.BatchProcessor.ComponentModel): the values of a document's fields by field
// name (compared without case); each value is an array, one item per value of a multi-value field.
using System;
using System.Collections.Generic;

namespace Obnevio.BatchProcessor.ComponentModel
{
    public partial class FieldValueStore
    {
        private readonly Dictionary<string, object[]> values = new Dictionary<string, object[]>(StringComparer.OrdinalIgnoreCase);

        /// <summary>
        /// The field's values, or null when it has none; setting null clears them.
        /// </summary>
        public object[] this[string fieldName]
        {
            get
            {
                object[] value;
                return values.TryGetValue(fieldName, out value) ? value : null;
            }
            set
            {
                if (value == null)
                    values.Remove(fieldName);
                else
                    values[fieldName] = value;
            }
        }
    }
}
