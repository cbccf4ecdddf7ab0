// Stands in for the capture program's document model (Obnevio.QuickFields.ComponentModel): the fields of a document: the field definitions (those of
// its class and additional ones) and the values.
using System;
using System.Collections.Generic;
using Obnevio.BatchProcessor.ComponentModel;

namespace Obnevio.QuickFields.ComponentModel
{
    public partial class QFFields
    {
        private readonly List<FieldProperties> fields = new List<FieldProperties>();
        private readonly HashSet<string> additionalFields = new HashSet<string>(StringComparer.OrdinalIgnoreCase);
        private readonly FieldValueStore fieldValueStore = new FieldValueStore();

        public List<FieldProperties> Fields
        {
            get { return fields; }
        }

        public FieldValueStore FieldValueStore
        {
            get { return fieldValueStore; }
        }

        /// <summary>
        /// Adds a field that is not one of the class's fields.
        /// </summary>
        public void AddAdditionalField(FieldProperties field)
        {
            fields.Add(field);
            additionalFields.Add(field.Name);
        }

        /// <summary>
        /// True for a field added to the document that its class does not define.
        /// </summary>
        public bool IsAdditionalField(string fieldName)
        {
            return fieldName != null && additionalFields.Contains(fieldName);
        }
    }
}
