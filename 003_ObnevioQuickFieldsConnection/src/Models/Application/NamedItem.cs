/*
 * Adds a serialized Name to ModifiableItem as a base for named models such as Session.
 */
using Obnevio.QuickFields.Connection.Models.Application;
using System.Runtime.Serialization;

namespace Obnevio.QuickFields.Connection.Models.Application
{
    [DataContract(Namespace = "")]
    public abstract class NamedItem : ModifiableItem
    {
        [DataMember]
        public string Name { get; set; }
    }
}
