using Newtonsoft.Json;
using System.Runtime.Serialization;

namespace Obnevio.QuickFields.Connection.Models.Rest.Runtime
{
    /// <summary>
    /// Represents an running instance of a process.
    /// </summary>
    [DataContract(Namespace = "")]
    public class ProcessingInstance : RestItem
    {
        /// <summary>
        /// The unique identifier of the processing instance. This id is unique across all processing instances.
        /// </summary>
        [DataMember]
        [JsonProperty(Order = 1)]
        [System.Xml.Serialization.XmlElement(Order = 1)]
        public string InstanceId{ get; set; }

        /// <summary>
        /// The date and time when the processing instance began running.
        /// </summary>
        [DataMember]
        [JsonProperty(Order = 2)]
        [System.Xml.Serialization.XmlElement(Order = 2)]
        public System.DateTime StartDate{ get; set; }

        /// <summary>
        /// The timestamp of the last change to the state of the processing instance.
        /// </summary>
        [DataMember]
        [JsonProperty(Order = 3)]
        [System.Xml.Serialization.XmlElement(Order = 3)]
        public System.DateTime? ModificationDate{ get; set; }

        /// <summary>
        /// The server that accepted the processing instance request.
        /// </summary>
        [DataMember]
        [JsonProperty(Order = 4)]
        [System.Xml.Serialization.XmlElement(Order = 4)]
        public string Host{ get; set; }

        /// <summary>
        /// The current status of the processing instance.
        /// </summary>
        [DataMember]
        [JsonProperty(Order = 5)]
        [System.Xml.Serialization.XmlElement(Order = 5)]
        public string Status{ get; set; }
    }
}
