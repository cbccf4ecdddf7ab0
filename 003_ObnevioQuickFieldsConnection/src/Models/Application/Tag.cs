using System;
using System.Runtime.Serialization;
using System.Xml.Serialization;

namespace Obnevio.QuickFields.Connection.Models.Application
{
    /// <summary>
    /// Container for the definition of a permanent tag.
    /// </summary>
    [DataContract(Namespace = "")]
    public class Tag
    {
        /// <summary>
        /// The id of the tag within the current object.
        /// </summary>
        [DataMember]
        public int Id;

        /// <summary>
        /// The name of the tag.
        /// </summary>
        [DataMember]
        public String Name;

        /// <summary>
        /// A simple text comment that describes the purpose and contents of
        /// the permanent tag.
        /// </summary>
        [DataMember]
        public String Description;

        /// <summary>
        /// The watermark of the tag.
        /// </summary>
        [DataMember]
        public String Watermark;

        /// <summary>
        /// True if the tag is secure.
        /// </summary>
        [DataMember]
        public Boolean IsSecure;
    }
}
