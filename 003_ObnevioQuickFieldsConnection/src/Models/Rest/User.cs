using Newtonsoft.Json;
using System.ComponentModel.DataAnnotations;
using System.Runtime.Caching;
using System.Runtime.Serialization;

namespace Obnevio.QuickFields.Connection.Models.Rest
{
    /// <summary>
    /// Represents a user in Document Processing.
    /// </summary>
    [DataContract(Namespace = "")]
    public class User : RestItem
    {
        /// <summary>
        /// Username.
        /// </summary>
        [DataMember]
        [JsonProperty(Order = 10)]
        [System.Xml.Serialization.XmlElement(Order = 10)]
        [Required]
        public string Name { get; set; }

        /// <summary>
        /// True if this is a group of users.
        /// If the user is a group then some of the other attributes
        /// in this structure are not meaningful.
        /// </summary>
        [DataMember]
        [JsonProperty(Order = 11)]
        [System.Xml.Serialization.XmlElement(Order = 11)]
        [Required]
        public bool IsGroup { get; set; }

        /// <summary>
        /// User privileges in Document services.
        /// </summary>
        [DataMember]
        [JsonProperty(Order = 12)]
        [System.Xml.Serialization.XmlElement(Order = 12)]
        [Required(AllowEmptyStrings = true)]
        public string Privileges { get; set; }

        /// <summary>
        /// Information as to how the user was authenticated.
        /// </summary>
        [DataMember]
        [JsonProperty(Order = 13)]
        [System.Xml.Serialization.XmlElement(Order = 13)]
        [Required]
        public string AuthenticationType { get; set; }

        /// <summary>
        /// A unique identifier for this account.
        /// </summary>
        [DataMember]
        [JsonProperty(Order = 14)]
        [System.Xml.Serialization.XmlElement(Order = 14)]
        [Required]
        public string SID { get; set; }
    }
}
