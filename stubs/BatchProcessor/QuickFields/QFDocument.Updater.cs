// Stands in for the designer's session model: what the updater add-ins use of a session's QFDocument: where it is
// stored, and loading it against its (updated) document class: values of a renamed field or tag move to the new
// name, values of fields and tags the class no longer has are dropped. Save keeps the loaded values,
// UnloadDocument lets them go.
using System;
using System.Collections.Generic;
using Obnevio.BatchProcessor.ComponentModel;

namespace Obnevio.QuickFields.ComponentModel
{
    public partial class QFDocument
    {
        private Dictionary<string, object[]> loadedValues;
        private List<KeyValuePair<TagProperties, string>> loadedTags;

        public string StorageItemId { get; set; }

        /// <summary>
        /// The repository folder path the document is stored to.
        /// </summary>
        public string FolderPath { get; set; }

        /// <summary>
        /// The session folder holding the document.
        /// </summary>
        public object Parent { get; set; }

        public bool IsLoaded
        {
            get { return loadedValues != null; }
        }

        public void LoadDocument(DocumentClass documentClass)
        {
            DocumentClass = documentClass as QFDocumentClass;
            IsModified = false;
            loadedValues = new Dictionary<string, object[]>(StringComparer.OrdinalIgnoreCase);
            loadedTags = new List<KeyValuePair<TagProperties, string>>();
            QF8DocumentClass qfClass = documentClass as QF8DocumentClass;
            foreach (string stored in Fields.FieldValueStore.FieldNames)
            {
                FieldProperties field = qfClass == null ? null : Find(qfClass.Fields.Fields, stored);
                if (field != null)
                {
                    loadedValues[field.Name] = Fields.FieldValueStore[stored];
                }
                IsModified |= field == null || field.Name != stored;
            }
            foreach (var assigned in Tags.TagValueStore.GetAssignedTagValues(null))
            {
                TagProperties tag = qfClass == null ? null : Find(qfClass.DocumentProperties.Tags.Definitions, assigned.First.Name);
                if (tag != null)
                {
                    loadedTags.Add(new KeyValuePair<TagProperties, string>(tag, assigned.Second));
                }
                IsModified |= tag == null || tag.Name != assigned.First.Name;
            }
        }

        public void Save()
        {
            if (!IsLoaded)
            {
                throw new InvalidOperationException("The document is not loaded.");
            }
            Fields.FieldValueStore.Clear();
            foreach (KeyValuePair<string, object[]> value in loadedValues)
            {
                Fields.FieldValueStore[value.Key] = value.Value;
            }
            Tags.TagValueStore.Clear();
            foreach (KeyValuePair<TagProperties, string> tag in loadedTags)
            {
                Tags.TagValueStore.SetTag(tag.Key, tag.Value);
            }
            IsModified = false;
        }

        public void UnloadDocument()
        {
            loadedValues = null;
            loadedTags = null;
        }

        /// <summary>
        /// The item stored under this name now: the item of that name, or the one renamed from it.
        /// </summary>
        private static T Find<T>(IEnumerable<T> items, string storedName) where T : ObnevioItemProperties
        {
            T renamed = null;
            foreach (T item in items)
            {
                if (string.Equals(item.Name, storedName, StringComparison.OrdinalIgnoreCase))
                {
                    return item;
                }
                if (item.OriginalItem != null && string.Equals(item.OriginalItem.Name, storedName, StringComparison.OrdinalIgnoreCase))
                {
                    renamed = item;
                }
            }
            return renamed;
        }
    }
}
