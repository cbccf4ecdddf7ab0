/*
 * Holds one field name and value sent in Process.Properties, with each member marked for the
 * DataContract, Newtonsoft JSON and XML serializers alike.
 */
using Newtonsoft.Json;
using System.ComponentModel.DataAnnotations;
using System.Runtime.Caching;
using System.Runtime.Serialization;

namespace Obnevio.QuickFields.Connection.Models.Rest.Runtime
{
    [DataContract(Namespace = "")]
    public class Property
    {
        /// <summary>
        /// Orders 20 and 21 keep Name ahead of Value in JSON and XML output.
        /// </summary>
        [DataMember]
        [JsonProperty(Order = 20)]
        [System.Xml.Serialization.XmlElement(Order = 20)]
        [Required]
        public string Name;

        [DataMember]
        [JsonProperty(Order = 21)]
        [System.Xml.Serialization.XmlElement(Order = 21)]
        [Required]
        public object Value;
    }
}
