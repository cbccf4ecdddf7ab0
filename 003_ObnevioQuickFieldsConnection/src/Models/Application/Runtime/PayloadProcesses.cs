/*
 * Process source that carries an explicit list of runtime Process definitions from this namespace.
 */
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace Obnevio.QuickFields.Connection.Models.Application.Runtime
{
    [DataContract(Namespace = "")]
    public class PayloadProcesses : PayloadProcessSource
    {
        [DataMember]
        public List<Process> Processes { get; set; }
    }
}
