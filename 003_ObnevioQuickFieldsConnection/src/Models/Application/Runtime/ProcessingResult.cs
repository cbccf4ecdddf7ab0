/*
 * Pairs the Guid of a processing instance with the ProcessResultTypes value recorded for it.
 */
using System;
using System.Runtime.Serialization;

namespace Obnevio.QuickFields.Connection.Models.Application.Runtime
{
    [DataContract(Namespace = "")]
    public class ProcessingResult
    {
        [DataMember]
        public Guid InstanceId { get; set; }

        [DataMember]
        public ProcessResultTypes ResultTypes { get; set; }
    }
}
