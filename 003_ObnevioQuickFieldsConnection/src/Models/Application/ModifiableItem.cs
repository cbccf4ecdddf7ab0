/*
 * Abstract data contract that adds change tracking to CountableItem. It holds creation and
 * modification dates, a version number, and the SID, numeric ID and name of both the creating and
 * the modifying user.
 */
using Obnevio.QuickFields.Connection.Models.Application;
using System;
using System.Runtime.Serialization;

namespace Obnevio.QuickFields.Connection.Models.Application
{
    [DataContract(Namespace = "")]
    public abstract class ModifiableItem : CountableItem
    {
        [DataMember]
        public DateTime CreationDate { get; set; }

        [DataMember]
        public DateTime ModificationDate { get; set; }

        /// <summary>
        /// This date is nullable, so it can hold no value; the other two dates default to
        /// DateTime.MinValue when they are never set.
        /// </summary>
        [DataMember]
        public DateTime? MetaModificationDate { get; set; }

        [DataMember]
        public int Version { get; set; }

        [DataMember]
        public string CreatorSid { get; set; }

        [DataMember]
        public string ModifierSid { get; set; }

        [DataMember]
        public int CreatorId { get; set; }

        [DataMember]
        public int ModifierId { get; set; }

        [DataMember]
        public string Creator { get; set; }

        [DataMember]
        public string Modifier { get; set; }
    }
}
