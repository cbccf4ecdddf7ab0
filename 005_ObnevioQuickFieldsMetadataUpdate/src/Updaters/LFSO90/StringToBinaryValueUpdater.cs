/*
 * Converts, element by element, the value array that GetFieldValue returns for one field. When the
 * field is a binary large object, each string becomes Base64 of its UTF-8 bytes; otherwise Base64
 * is decoded back to text. A modify action is reported once any value was processed.
 */
using System;
using System.Text;
using Obnevio.QuickFields.Connection.Utilities;
using Obnevio.QuickFields.MetadataUpdater.Updaters.LFSO90;
using LFCS = Obnevio.BatchProcessor.ComponentModel;
using LFSO = LFSO110Lib;
using QFCS = Obnevio.QuickFields.ComponentModel;
using System.Security.Cryptography;
using Obnevio.ComponentModel;
using Obnevio.BatchProcessor;
using Obnevio.BatchProcessor.ComponentModel;

namespace Obnevio.QuickFields.MetadataUpdater.Updaters.LFSO90
{
    /// <summary>
    /// Performs a string to binary value update.
    /// </summary>
    public class StringToBinaryValueUpdater : FieldValueUpdater
    {
        /// <summary>
        /// Initializes a new instance of the StringToBinaryValueUpdater class.
        /// </summary>
        /// <param name="field">The field.</param>
        public StringToBinaryValueUpdater(LFCS.FieldProperties field) : base(field)
        {
            
        }

        /// <summary>
        /// Runs the update
        /// </summary>
        protected override void OnRunUpdate()
        {
            object[] values = (Context.ItemToUpdate as QFCS.QFFields).GetFieldValue(Field);
            bool changed = false;
	        // Null or empty value arrays are left untouched and produce no report.
	        if (values != null && !FieldValueUtility.IsEmpty(values))
            {
                float progress = 0;
                // E.g. 3 values step by 25, so the status goes 0, 25, 50.
                float stepProgress = 100.0f / (values.Length + 1);
                for (int i = 0; i < values.Length; i++)
                {
                    Context.FireStatusEvent(Resources.Progress_FieldValueUpdate, i + 1, values.Length, (int)progress);
                    progress += stepProgress;

                    if (Field.Type == Obnevio.ComponentModel.FieldType.BinaryLargeObject)
                    {
                        // E.g. "abc" becomes "YWJj". A non-string element turns into null through
                        // the as cast.
                        values[i] = ConvertToBase64(values[i] as string);
                    }
                    else
                    {
                        values[i] = ConvertFromBase64(values[i] as string);
                    }
                    

                    // Set for every processed value, whether or not the conversion changed it.
                    changed = true;
                }
            }
            if (changed)
            {
                string conflictMessage = string.Format(Resources.Report_FieldValueUpdated, Field.Name, AttributeHelper.GetEnumDisplayName(Obnevio.ComponentModel.FieldType.String),
                    AttributeHelper.GetEnumDisplayName(Obnevio.ComponentModel.FieldType.BinaryLargeObject));
                this.Context.WriteUpdateAction(conflictMessage, UpdateMessageType.Modify);

            }
        }

        /// <summary>
        /// Text that is not valid Base64 makes FromBase64String throw, and the catch hands back the
        /// input unchanged.
        /// </summary>
        private object ConvertFromBase64(string value)
        {
            try
            {
                byte[] bytes = Convert.FromBase64String(value);
                return Encoding.UTF8.GetString(bytes);
            }
            catch
            {
                return value;
            }
        }

        /// <summary>
        /// GetBytes throws on null, so a null input comes back as null through the catch.
        /// </summary>
        private object ConvertToBase64(string value)
        {
            try
            {
                byte[] bytes = Encoding.UTF8.GetBytes(value);
                return Convert.ToBase64String(bytes);
            }
            catch
            {
                return value;
            }
        }
    }
}
