/*
 * Name-value pair; because Value is dynamic, its type is resolved only at runtime.
 */
using System.Runtime.Serialization;

namespace Obnevio.QuickFields.Connection.Models.Application.Runtime
{
    [DataContract(Namespace = "")]
    public class Property
    {
        [DataMember]
        public string Name;
        
        [DataMember]
        public dynamic Value;
    }
}
