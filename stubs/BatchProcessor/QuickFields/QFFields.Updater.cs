// Stands in for the designer's session model: what the updater add-ins use of QFFields: a document class's
// template and additional fields (its Fields are rebuilt from them by SynchronizeDesignCache), the values by
// field, and copying and clearing them.
using System;
using System.Collections.Generic;
using Obnevio.BatchProcessor.ComponentModel;

namespace Obnevio.QuickFields.ComponentModel
{
    public partial class QFFields
    {
        public TemplateProperties Template { get; set; } = new TemplateProperties();

        /// <summary>
        /// Lower-case names of the fields the template requires.
        /// </summary>
        public List<string> TemplateRequiredFields { get; } = new List<string>();

        public List<FieldProperties> AdditionalFields { get; } = new List<FieldProperties>();

        public IList<FieldProperties> GetFields(GetFieldOptions options, SortFieldMethods sort)
        {
            List<FieldProperties> sorted = new List<FieldProperties>(fields);
            if (sort == SortFieldMethods.Alphabetical)
            {
                sorted.Sort((a, b) => string.Compare(a.Name, b.Name, StringComparison.CurrentCultureIgnoreCase));
            }
            else
            {
                sorted.Sort((a, b) => a.Rank.CompareTo(b.Rank));
            }
            return sorted;
        }

        public object[] GetFieldValue(string fieldName)
        {
            return FieldValueStore[fieldName];
        }

        public object[] GetFieldValue(FieldProperties field)
        {
            return GetFieldValue(field.Name);
        }

        public void SetFieldValue(FieldProperties field, object[] value)
        {
            SetFieldValue(field.Name, value);
        }

        public void SetFieldValue(string fieldName, object[] value)
        {
            FieldValueStore[fieldName] = value;
        }

        public FieldValueStore CreateCopyOfFieldValues(bool includeEmpty)
        {
            FieldValueStore copy = FieldValueStore.Copy();
            if (!includeEmpty)
            {
                List<string> nonEmpty = new List<string>(copy.GetNonEmptyFields());
                foreach (string name in copy.FieldNames)
                {
                    if (!nonEmpty.Contains(name))
                    {
                        copy.DeleteFieldValue(name);
                    }
                }
            }
            return copy;
        }

        public void ClearFieldValues()
        {
            FieldValueStore.Clear();
        }

        /// <summary>
        /// Rebuilds the field list from the template's fields and the additional fields.
        /// </summary>
        public void SynchronizeDesignCache()
        {
            fields.Clear();
            additionalFields.Clear();
            fields.AddRange(Template.Fields);
            foreach (FieldProperties field in AdditionalFields)
            {
                fields.Add(field);
                additionalFields.Add(field.Name);
            }
        }
    }
}
