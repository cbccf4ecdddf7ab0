/*
 * Records a single change: the kind of object that changed, the kind of change and its time,
 * stored as public serialized fields.
 */
using Obnevio.QuickFields.Connection.Models.Application;
using System;
using System.Runtime.Serialization;

namespace Obnevio.QuickFields.Connection.Models.Application
{
    [DataContract(Namespace = "")]
    public class Modification
    {
        [DataMember]
        public ModificationObject ModifiedObjectType;

        [DataMember]
        public ModificationType ModificationType;

        [DataMember]
        public DateTime ModificationTime;
    }
}
