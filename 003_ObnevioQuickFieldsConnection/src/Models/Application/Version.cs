/*
 * One version record of the object given by ObjectType and ObjectId. It holds the version number,
 * the ID, SID and name of the modifying user, the modification date and a comment. Inside this
 * namespace the name Version refers to this class, not System.Version.
 */
using Obnevio.QuickFields.Connection.Models.Application;
using System;
using System.Runtime.Serialization;

namespace Obnevio.QuickFields.Connection.Models.Application
{
    [DataContract(Namespace = "")]
    public class Version : CountableItem
    {
        [DataMember]
        public int VersionNumber { get; set; }

        [DataMember]
        public int UserId { get; set; }

        [DataMember]
        public string UserSid { get; set; }

        [DataMember]
        public string UserName { get; set; }

        [DataMember]
        public DateTime ModificationDate { get; set; }

        [DataMember]
        public string Comment { get; set; }

        [DataMember]
        public ObjectType ObjectType { get; set; }

        [DataMember]
        public int ObjectId { get; set; }
    }
}
