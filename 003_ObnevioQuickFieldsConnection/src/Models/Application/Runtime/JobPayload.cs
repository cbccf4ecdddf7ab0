/*
 * Job description that combines an instance ID, source and type strings with a polymorphic Input
 * and ProcessSource; subclasses such as PayloadFileInput, PayloadProcesses or PayloadQFSource fill
 * those two properties.
 */
using Obnevio.QuickFields.Connection.Models.Application.Storage;
using System;
using System.Runtime.Serialization;

namespace Obnevio.QuickFields.Connection.Models.Application.Runtime
{
    [DataContract(Namespace = "")]
    public class JobPayload
    {
        [DataMember]
        public string InstanceId { get; set; }

        [DataMember]
        public string Source { get; set; }

        [DataMember]
        public string Type { get; set; }

        [DataMember]
        public PayloadInput Input { get; set; }

        [DataMember]
        public PayloadProcessSource ProcessSource { get; set; }
    }
}
