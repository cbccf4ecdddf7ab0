namespace Obnevio.QuickFields.Scripting
{
    /// <summary>
    /// Contains a list of scriptable field values.
    /// </summary>
    public interface IQFFieldValues
    {
        #region Properties
        /// <summary>
        /// Indexer that allows the fields within this document to be modified.
        /// </summary>
        /// <param name="fieldName">Name of the designated field.</param>
        /// <returns>If field is found, returns the array of string objects the value represents, 
        /// otherwise, it returns an empty list</returns>
        object[] this[string fieldName] { get; set; }

        /// <summary>
        /// These are the names of the fields defined on the document, whether or not a field has a
        /// value.
        /// </summary>
        string[] AssignedFieldNames
        {
            get;
        }

        int FieldCount
        {
            get;
        }
        #endregion

        #region Methods
        bool IsSupplementalField(string fieldName);

        /// <summary>
        /// This stores null rather than an empty array.
        /// </summary>
        void ClearFieldValue(string fieldName);

        void AppendValue(string fieldName, string value);

        void AppendValue(string fieldName, string[] values);

        void SetFieldValue(string fieldName, string[] value);

        void SetFieldValue(string fieldName, string value);

        /// <summary>
        /// This returns null when a field has no value, and otherwise only the first value.
        /// </summary>
        string GetFieldValueAsString(string fieldName);

        byte[] ConvertDataField(string base64value);

        /// <summary>
        /// The Base64 output contains line breaks.
        /// </summary>
        string ConvertDataField(byte[] binaryValue);
        #endregion
    }
}
