using System;
using System.Xml.Serialization;
using System.Runtime.Serialization;

namespace Obnevio.QuickFields.Connection.Models.Application
{
    /// <summary>
    /// Represent an object that is internal to this document service
    /// with data that may have been created with an external service.
    /// To be used by code performing data exchange with external back ends.
    /// </summary>
    [DataContract(Namespace = "")]
    public class LocalObject
    {
        /// <summary>
        /// Name of the object in its external service.
        /// </summary>
        [DataMember]
        public string RemoteName { get; set; }

        /// <summary>
        /// Id of this object in the external service.
        /// </summary>
        [DataMember]
        public Int32 RemoteId { get; set; }
        /// <summary>
        /// The type of the object from an external source.
        /// </summary>
        [DataMember]
        public ExternalObjectType Type { get; set; }

        /// <summary>
        /// Contains the data from an external source.
        /// </summary>
        [DataMember]
        public ServiceData Data { get; set; }
    }
}
