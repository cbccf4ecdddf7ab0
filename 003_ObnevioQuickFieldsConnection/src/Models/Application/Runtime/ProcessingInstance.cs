/*
 * Tracks one processing run by its Guid, along with its start and last-modification times, host
 * name, status and a free-text status message.
 */
using System;
using System.Runtime.Serialization;

namespace Obnevio.QuickFields.Connection.Models.Application.Runtime
{
    [DataContract(Namespace = "")]
    public class ProcessingInstance
    {
        [DataMember]
        public Guid InstanceId { get; set; }

        [DataMember]
        public DateTime StartDate { get; set; }

        [DataMember]
        public DateTime ModificationDate { get; set; }

        [DataMember]
        public string Host { get; set; }

        [DataMember]
        public ProcessingStatus Status { get; set; }

        [DataMember]
        public string StatusMessage { get; set; }
    }
}
