/*
 * File system kinds, stored as short values and marked as a data contract.
 */
using System.Runtime.Serialization;

namespace Obnevio.QuickFields.Connection
{
    [DataContract]
    public enum FileSystemType : short
    {
        Windows = 1,
        WebService = 2
    }
}
