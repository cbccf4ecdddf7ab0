/*
 * Process source that names a document class and a session by integer ID instead of listing
 * processes.
 */
using System.Runtime.Serialization;

namespace Obnevio.QuickFields.Connection.Models.Application.Runtime
{
    [DataContract(Namespace = "")]
    public class PayloadQFSource : PayloadProcessSource
    {
        [DataMember]
        public int DocumentClassId { get; set; }
        
        [DataMember]
        public int SessionId { get; set; }
    }
}
