using System;
using System.Xml.Serialization;
using System.Runtime.Serialization;

namespace Obnevio.QuickFields.Connection.Models.Application
{
    /// <summary>
    /// Represents an external service that is being processed.
    /// </summary>
    [DataContract(Namespace = "")]
    public class ExternalService : CountableItem
    {
        /// <summary>
        /// Name of external service being processed.
        /// </summary>
        [DataMember]
        public String Name { get; set; }

        /// <summary>
        /// Shows external service type.
        /// </summary>
        [DataMember]
        public ExternalServiceType Type { get; set; }

        /// <summary>
        /// XML configuration for the external service type.
        /// </summary>
        [DataMember]
        public String Configuration { get; set; }

        /// <summary>
        /// The object id of the matching process in the service configuration.
        /// </summary>
        [DataMember]
        public Int32 ObjectId { get; set; }
    }
}
