using System;
using System.Runtime.Serialization;

namespace Obnevio.QuickFields.Connection.Models.Application
{
    /// <summary>
    /// Associates a permanent tag name with a comment. Used to set tag values.
    /// </summary>
    [DataContract(Namespace = "")]
    public class TagValue
    {
        /// <summary>
        /// The name of the tag to be set. Used by AddTag.
        /// </summary>
        [DataMember]
        public string Name { get; set; }

        /// <summary>
        /// The value for the tag. Used by AddTag.
        /// </summary>
        [DataMember]
        public String Comment { get; set; }
    }
}
