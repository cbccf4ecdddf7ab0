/*
 * Serializable process definition attached to a parent object given by ParentId and ParentType.
 * Position sets its place in order, SampleId links it to a sample, and it has free-form string
 * properties.
 */
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace Obnevio.QuickFields.Connection.Models.Application
{
    [DataContract(Namespace = "")]
    public class Process : CountableItem
    {
        [DataMember]
        public string Name { get; set; }

        [DataMember]
        public string Type { get; set; }

        [DataMember]
        public string Section { get; set; }

        [DataMember]
        public int ParentId { get; set; }

        [DataMember]
        public int Position { get; set; }

        [DataMember]
        public ObjectType ParentType { get; set; }

        [DataMember]
        public int SampleId { get; set; }

        /// <summary>
        /// Nothing initializes this dictionary, so it is null until it is assigned or deserialized.
        /// </summary>
        [DataMember]
        public Dictionary<string, string> Properties { get; set; }
    }
}
