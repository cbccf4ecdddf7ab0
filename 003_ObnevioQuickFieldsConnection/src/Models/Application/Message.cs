using System;
using System.Runtime.Serialization;
using System.Xml.Serialization;

namespace Obnevio.QuickFields.Connection.Models.Application
{
    /// <summary>
    /// Object-oriented representation of a message associated with a document,
    /// page, etc.
    /// </summary>
    [DataContract(Namespace = "")]
    public class Message : CountableItem
    {
        /// <summary>
        /// The type of message: Error, Warning, or Informational.
        /// </summary>
        [DataMember]
        public MessageType Type { get; set; }

        /// <summary>
        /// The message code, which may contain a hexadecimal value.
        /// This doesn't correlate to the error name.
        /// </summary>
        [DataMember]
        public Int32 Code { get; set; }

        /// <summary>
        /// The description of the message.
        /// </summary>
        [DataMember]
        public String Text { get; set; }

        /// <summary>
        /// The document id to which this message belongs.
        /// </summary>
        [DataMember]
        public Int32 DocumentId { get; set; }

        /// <summary>
        /// The page number, starting at 1, to which this message belongs.
        /// </summary>
        [DataMember]
        public Int32 PageNumber { get; set; }
    }
}
