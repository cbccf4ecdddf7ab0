/*
 * User or group, told apart by IsGroup, with a name, authentication type, privileges and SID,
 * built on CountableItem.
 */
using Obnevio.QuickFields.Connection.Models.Application;
using System.Runtime.Serialization;

namespace Obnevio.QuickFields.Connection.Models.Application
{
    [DataContract(Namespace = "")]
    public class User : CountableItem
    {
        [DataMember]
        public string Name { get; set; }

        [DataMember]
        public AuthenticationType AuthenticationType { get; set; }

        [DataMember]
        public bool IsGroup { get; set; }

        [DataMember]
        public QuickFieldsPrivileges Privileges { get; set; }

        [DataMember]
        public string Sid { get; set; }
    }
}
