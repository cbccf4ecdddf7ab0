using System;
using System.Collections.Generic;
using System.Runtime.Serialization;
using System.Xml.Serialization;

namespace Obnevio.QuickFields.Connection.Models.Application
{
    /// <summary>
    /// Container for the definition of a field within a document class.
    /// </summary>
    [DataContract(Namespace = "")]
    public class Field
    {
        /// <summary>
        /// A unique numerical identifier for the field within its parent
        /// document class.
        /// </summary>
        [DataMember]
        public int Id;

        /// <summary>
        /// A unique string value representing the name of the field within its parent
        /// document class.
        /// </summary>
        [DataMember]
        public String Name;

        /// <summary>
        /// A simple text comment for this field.
        /// </summary>
        [DataMember]
        public String Description;

        /// <summary>
        /// The data type of the field value.
        /// </summary>
        [DataMember]
        public FieldType Type;

        /// <summary>
        /// The maximum number of characters that are allowed in the field's value.
        /// </summary>
        [DataMember]
        public Int32 Size;

        /// <summary>
        /// The default value to associate with the field if none is provided.
        /// </summary>
        [DataMember]
        public Object DefaultValue;

        /// <summary>
        /// True if a value must be associated with the field.
        /// </summary>
        [DataMember]
        public Boolean Required;

        /// <summary>
        /// True if multiple values are allowed for this field.
        /// </summary>
        [DataMember]
        public Boolean MultiValue;

        /// <summary>
        /// Unused.
        /// True if this field should be indexable.
        /// </summary>
        [DataMember]
        public Boolean IsIndexed;

        /// <summary>
        /// Specifies format settings, such as date format code,
        /// </summary>
        [DataMember]
        public FieldFormat Format;

        /// <summary>
        /// If False this field won't be retrieved in Document.Pages.Fields.
        /// </summary>
        [DataMember]
        public bool CanRead;

        /// <summary>
        /// If false this field won't be modifiable.
        /// </summary>
        [DataMember]
        public bool CanModify;

        /// <summary>
        /// Array of valid values (used only for LIST type fields).
        /// </summary>
        [DataMember]
        public List<String> ListValues;

        /// <summary>
        /// The id of the repository the field belongs to.
        /// </summary>
        [DataMember]
        public Int32 RepositoryId;
        /// <summary>
        /// Regex to be evaluated if Field is Alpha
        /// </summary>
        [DataMember]
        public String Regex;

        /// <summary>
        /// Error message to return if field Regex fails
        /// </summary>
        [DataMember]
        public String RegexErrorMsg;

        ///<summary>
        /// Representation of the Data format for the Regex pattern
        /// </summary>
        [DataMember]
        public String FormatPattern;
    }
}
