using System;
using System.Runtime.Serialization;

namespace Obnevio.QuickFields.Connection.Models.Application
{
    /// <summary>
    /// Associates a field with a particular value. Used to set field values.
    /// </summary>
    [DataContract(Namespace = "")]
    public class FieldValue
    {
        /// <summary>
        /// The name of the field to be set. Used by SetFieldValue.
        /// </summary>
        [DataMember]
        public string Name { get;set; }

        /// <summary>
        /// The value for the field. Used by SetFieldValue.
        /// </summary>
        [DataMember]
        public Object Value { get; set; }
    }
}
