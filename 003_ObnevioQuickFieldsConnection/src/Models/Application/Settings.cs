/*
 * Named settings entry for a user. Value maps keys to dynamic values and is marked as not
 * required, so serialized input can leave it out.
 */
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace Obnevio.QuickFields.Connection.Models.Application
{
    [DataContract(Namespace = "")]
    public class Settings
    {
        [DataMember]
        public int UserId { get; set; }

        [DataMember]
        public string Name { get; set; }

        [DataMember(IsRequired = false)]
        public Dictionary<string, dynamic> Value { get; set; }
    }
}
