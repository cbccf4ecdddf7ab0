using Newtonsoft.Json;
using System.Runtime.Serialization;

namespace Obnevio.QuickFields.Connection.Models.Rest.Runtime
{
    /// <summary>
    /// Represents the results of a processing instance.
    /// </summary>
    [DataContract(Namespace = "")]
    public class ProcessingResult : RestItem
    {
        /// <summary>
        /// The unique instance Id for the process object.
        /// </summary>
        [DataMember]
        [JsonProperty(Order = 1)]
        [System.Xml.Serialization.XmlElement(Order = 1)]
        public string InstanceId { get; set; }

        /// <summary>
        /// A comma-separated list of the result types contained in the results. 
        /// For example, texts and images.
        /// </summary>
        [DataMember]
        [JsonProperty(Order = 2)]
        [System.Xml.Serialization.XmlElement(Order = 2)]
        public string ResultTypes { get; set; }
    }
}
