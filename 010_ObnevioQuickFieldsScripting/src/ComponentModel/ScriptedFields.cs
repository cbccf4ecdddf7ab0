/*
 * Exposes a QFDocument's field values to scripts by reading and writing the FieldValueStore of its
 * QFFields object, where each field holds an object array. Every write stores a new array in place
 * of the old one and then calls MarkModified. The constructor also sets the document as the
 * storage item.
 */
using System;
using System.Collections.Generic;

using Obnevio.BatchProcessor;
using Obnevio.BatchProcessor.ComponentModel;
using Obnevio.QuickFields.ComponentModel;

namespace Obnevio.QuickFields.Scripting.ComponentModel
{
    internal class ScriptedFields : BaseScriptObject, IQFFieldValues
    {
        [NonSerialized]
        QFDocument document;

        public ScriptedFields(QFDocument document) : base()
        {
            this.document = document;
            this.StorageItem = this.document;
        }

        public string[] AssignedFieldNames
        {
            get
            {
                return GetFieldNames();
            }
        }

        public int FieldCount
        {
            get { return FieldsObject.Fields.Count; }
        }

        /// <summary>
        /// Casts the document's Fields to QFFields on every access, so any other implementation
        /// throws InvalidCastException.
        /// </summary>
        internal QFFields FieldsObject
        {
            get { return (QFFields)document.Fields; }
        }

        public object[] this[string fieldName]
        {
            // For getting the actual value stored.
            get
            {
                return FieldsObject.FieldValueStore[fieldName];
            }
            // For changing the actual value.
            set
            {
                FieldsObject.FieldValueStore[fieldName] = value;
                this.MarkModified();
            }
        }

        public bool IsSupplementalField(string fieldName)
        {
            return FieldsObject.IsAdditionalField(fieldName);
        }

        /// <summary>
        /// Stores null rather than an empty array and flags the change.
        /// </summary>
        public void ClearFieldValue(string fieldName)
        {
            FieldsObject.FieldValueStore[fieldName] = null;
            this.MarkModified();
        }

        /// <summary>
        /// Copies the current values into a list, with none when the stored array is null, and
        /// stores the list plus the new value; for example ["a"] and "b" give ["a", "b"].
        /// </summary>
        public void AppendValue(string fieldName, string value)
        {
            List<object> currentValues = null;
            object[] valueArray = FieldsObject.FieldValueStore[fieldName];
            if (valueArray != null)
            {
                currentValues = new List<object>(valueArray);
            }
            else
            {
                currentValues = new List<object>();
            }

            currentValues.Add(value);
            FieldsObject.FieldValueStore[fieldName] = currentValues.ToArray();
            this.MarkModified();
        }

        /// <summary>
        /// Uses the same copy-and-append as the single-value overload, and a null array throws
        /// ArgumentNullException from AddRange.
        /// </summary>
        public void AppendValue(string fieldName, string[] value)
        {
            List<object> currentValues = null;
            object[] valueArray = FieldsObject.FieldValueStore[fieldName];
            if (valueArray != null)
            {
                currentValues = new List<object>(valueArray);
            }
            else
            {
                currentValues = new List<object>();
            }

            currentValues.AddRange(value);
            FieldsObject.FieldValueStore[fieldName] = currentValues.ToArray();
            this.MarkModified();
        }

        /// <summary>
        /// Replaces all existing values with a one-element array holding value.
        /// </summary>
        public void SetFieldValue(string fieldName, string value)
        {
            List<object> valueList = new List<object>();
            valueList.Add(value);
            FieldsObject.FieldValueStore[fieldName] = valueList.ToArray();
            this.MarkModified();
        }

        public void SetFieldValue(string fieldName, string[] value)
        {
            List<object> valueList = new List<object>();
            valueList.AddRange(value);
            FieldsObject.FieldValueStore[fieldName] = valueList.ToArray();
            this.MarkModified();
        }

        /// <summary>
        /// Returns only the first stored value cast to string, so a non-string element throws
        /// InvalidCastException; a null or empty array gives null.
        /// </summary>
        public string GetFieldValueAsString(string fieldName)
        {
            object[] values = FieldsObject.FieldValueStore[fieldName];
            if (values != null && values.Length > 0)
            {
                return (string)values[0];
            }
            return null;
        }

        /// <summary>
        /// Input that isn't valid Base64 throws FormatException.
        /// </summary>
        public byte[] ConvertDataField(string base64value)
        {
            return Convert.FromBase64String(base64value);
        }

        /// <summary>
        /// InsertLineBreaks splits the Base64 output into lines of 76 characters.
        /// </summary>
        public string ConvertDataField(byte[] binaryValue)
        {
            return Convert.ToBase64String(binaryValue, Base64FormattingOptions.InsertLineBreaks);
        }

        /// <summary>
        /// Lists the name of each FieldProperties in Fields, whether or not that field holds a
        /// value.
        /// </summary>
        private string[] GetFieldNames()
        {
            List<string> fieldNames = new List<string>();
            foreach (FieldProperties field in FieldsObject.Fields)
            {
                fieldNames.Add(field.Name);
            }
            return fieldNames.ToArray();
        }
    }
}
