using System;
using System.Runtime.Serialization;
using System.Xml.Serialization;

namespace Obnevio.QuickFields.Connection.Models.Application
{
    /// <summary>
    /// The base class for Document Processing items containing an Id number
    /// </summary>
    [DataContract(Namespace = "")]
    public abstract class CountableItem
    {
        /// <summary>
        /// The object id.
        /// </summary>
        [DataMember]
        public Int32 Id { get; set; }
    }
}
