using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.Linq;
using System.Runtime.Caching;
using System.Runtime.Serialization;

namespace Obnevio.QuickFields.Connection.Models.Rest.Runtime
{
    /// <summary>
    /// The options to be applied to the processing instance.
    /// </summary>
    [DataContract(Namespace = "")]
    public class Process : RestItem
    {
        /// <summary>
        /// The document class that is to be applied to the document if the
        /// blueprint file does not contain a document class,
        /// or if the document class needs to be overridden.
        /// </summary>
        [DataMember]
        [JsonProperty(Order = 10)]
        [System.Xml.Serialization.XmlElement(Order = 10)]
        [Required]
        public string Type { get; set; }

        /// <summary>
        /// The range of pages to route.
        /// If not provided, all pages will be routed.
        /// </summary>
        [DataMember]
        [JsonProperty(Order = 11)]
        [System.Xml.Serialization.XmlElement(Order = 11)]
        public string PageRange { get; set; }

        /// <summary>
        /// Collection of name-value pairs of fields to be applied to the routed document. 
        /// The field name and value are provided.
        /// For multi-valued fields, add this JSON structure multiple times with the same field Name.
        /// Example: Each Property represents a field on a document 
        /// per the provided classification template.
        /// </summary>
        [DataMember]
        [JsonProperty(Order = 12)]
        [System.Xml.Serialization.XmlElement(Order = 12)]
        public List<Property> Properties { get; set; }

        /// <summary>
        /// Collection of zones to be applied to the routed document.
        /// The zone name and location are provided.
        /// For multi-valued zones, add this JSON structure multiple times with the same zone name.
        /// Example: Each Zone represents a zone on a document 
        /// per the provided classification template.
        /// For background zones, Left, Top, Width, and Height coordinates are based on the responses provided from Document Processing.
        /// </summary>
        [DataMember]
        [JsonProperty(Order = 13)]
        [System.Xml.Serialization.XmlElement(Order = 13)]
        public List<Location> Zones { get; set; }
    }
}
