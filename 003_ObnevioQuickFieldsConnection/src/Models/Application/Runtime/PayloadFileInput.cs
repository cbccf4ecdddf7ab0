/*
 * Payload input that names a QFFile as the job's input.
 */
using Obnevio.QuickFields.Connection.Models.Application.Storage;
using System.Runtime.Serialization;

namespace Obnevio.QuickFields.Connection.Models.Application.Runtime
{
    [DataContract(Namespace = "")]
    public class PayloadFileInput : PayloadInput
    {
        [DataMember]
        public QFFile File { get; set; }
    }
}
