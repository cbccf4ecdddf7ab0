/*
 * Script attached to a parent object through ParentId and ParentType. It has a path, an enabled
 * flag, and its compressed and raw sizes, each stored as an int.
 */
using Obnevio.QuickFields.Connection.Models.Application;
using System.Runtime.Serialization;

namespace Obnevio.QuickFields.Connection.Models.Application
{
    [DataContract(Namespace = "")]
    public class Script : ModifiableItem
    {
        [DataMember]
        public int ParentId { get; set; }

        [DataMember]
        public ObjectType ParentType { get; set; }

        [DataMember]
        public string Path { get; set; }

        [DataMember]
        public bool Enabled { get; set; }

        [DataMember]
        public int CompressedSize { get; set; }

        [DataMember]
        public int RawSize { get; set; }
    }
}
