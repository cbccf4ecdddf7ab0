/*
 * A path on a given FileSystemType, with an IsFile flag, used to point a job at its input.
 */
using Obnevio.QuickFields.Connection.Models.Application;
using System.Runtime.Serialization;

namespace Obnevio.QuickFields.Connection.Models.Application.Storage
{
    [DataContract(Namespace = "")]
    public class QFFile
    {
        [DataMember]
        public string Path { get; set; }

        [DataMember]
        public FileSystemType FileSystem { get; set; }

        [DataMember]
        public bool IsFile { get; set; }
    }
}
