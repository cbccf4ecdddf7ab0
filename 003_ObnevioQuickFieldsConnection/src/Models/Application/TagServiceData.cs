using System;
using System.Runtime.Serialization;
using System.Xml.Serialization;

namespace Obnevio.QuickFields.Connection.Models.Application
{
    /// <summary>
    /// Associates a permanent tag with another type of object in a service
    /// configuration.
    /// </summary>
    [Serializable]
    [DataContract(Namespace = "")]
    public class TagServiceData : CountableItem
    {
        /// <summary>
        /// Object name.
        /// </summary>
        [DataMember]
        public String Name;

        /// <summary>
        /// Description of the object.
        /// </summary>
        [DataMember]
        public String Description;

        /// <summary>
        /// True if the tag is secure.
        /// </summary>
        [DataMember]
        public Boolean IsSecure;

        /// <summary>
        /// TagServiceData constructor
        /// </summary>
        public TagServiceData()
        { }
    }
}
