using System;
using System.Runtime.Serialization;
using System.Xml.Serialization;

namespace Obnevio.QuickFields.Connection.Models.Application
{
    /// <summary>
    /// Access right to an object for a security principal.
    /// </summary>
    [DataContract(Namespace = "")]
    public class AccessRight : CountableItem
    {
        /// <summary>
        /// The SID of the security principal.
        /// </summary>
        [DataMember]
        public string Sid { get; set; }

        /// <summary>
        /// The server-side Id of the security principal.
        /// </summary>
        [DataMember]
        public Int32 UserId { get; set; }

        /// <summary>
        /// The server-side Id for the object which the rights are
        /// assigned.
        /// </summary>
        [DataMember]
        public Int32 ObjectId { get; set; }

        /// <summary>
        /// The name of the security principal.
        /// </summary>
        [DataMember]
        public string Name { get; set; }

        /// <summary>
        /// The ObjectType of the object for which the rights are relevant.
        /// </summary>
        [DataMember]
        public ObjectType ObjectType { get; set; }

        /// <summary>
        /// The security permissions the security principal holds on the object.
        /// </summary>
        [DataMember]
        public ObjectAccessRights Rights { get; set; }
    }
}
