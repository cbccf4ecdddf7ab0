using System;
using System.Runtime.Serialization;
using System.Xml.Serialization;

namespace Obnevio.QuickFields.Connection.Models.Application
{
    /// <summary>
    /// Shows the error count, warning count, and informational message count
    /// for a document.
    /// </summary>
    [DataContract(Namespace = "")]
    public class MessageStats
    {
        /// <summary>
        /// The document id for this message.
        /// </summary>
        [DataMember]
        public Int32 DocumentId { get; set; }

        /// <summary>
        /// The number of error messages affixed to the document.
        /// </summary>
        [DataMember]
        public Int32 ErrorCount { get; set; }

        /// <summary>
        /// The number of warning messages affixed to the document.
        /// </summary>
        [DataMember]
        public Int32 WarningCount { get; set; }

        /// <summary>
        /// The number of informational messages affixed to the document.
        /// </summary>
        [DataMember]
        public Int32 InformationCount { get; set; }
    }
}
