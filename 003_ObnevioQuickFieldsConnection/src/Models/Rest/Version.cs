using Newtonsoft.Json;
using System;
using System.ComponentModel.DataAnnotations;
using System.Runtime.Caching;
using System.Runtime.Serialization;

namespace Obnevio.QuickFields.Connection.Models.Rest
{
    /// <summary>
    /// Represents a service version.
    /// </summary>
    [DataContract(Namespace = "")]
    public class Version : RestItem
    {
        /// <summary>
        /// Version number.
        /// </summary>
        [DataMember]
        [JsonProperty(Order = 10)]
        [System.Xml.Serialization.XmlElement(Order = 10)]
        public int VersionNumber { get; set; }

        /// <summary>
        /// Version label or comment.
        /// </summary>
        [DataMember]
        [JsonProperty(Order = 11)]
        [System.Xml.Serialization.XmlElement(Order = 11)]
        [Required(AllowEmptyStrings = true)]
        public string Comment { get; set; }

        /// <summary>
        /// Username of the user who created the version.
        /// </summary>
        [DataMember]
        [JsonProperty(Order = 12)]
        [System.Xml.Serialization.XmlElement(Order = 12)]
        public string UserName { get; set; }

        /// <summary>
        /// Date/Time when service was last updated (UTC).
        /// </summary>
        [DataMember]
        [JsonProperty(Order = 13)]
        [System.Xml.Serialization.XmlElement(Order = 13)]
        public DateTime ModificationDate { get; set; }
    }
}
