using System;
using System.Runtime.Serialization;
using System.Xml.Serialization;

namespace Obnevio.QuickFields.Connection.Models.Application
{

    /// <summary>
    /// Object-oriented representation of the text in a document.
    /// </summary>
    [DataContract(Namespace = "")]
    public class Text : ModifiableItem
    {
        /// <summary>
        /// The size of the text, in bytes.
        /// </summary>
        [DataMember]
        public Int32 Size { get; set; }

        /// <summary>
        /// The 2-character language code representing the language the text
        /// is in; e.g., EN, FR, DE.
        /// </summary>
        [DataMember]
        public String Language { get; set; }

        /// <summary>
        /// The id of the document to which the text belongs.
        /// </summary>
        [DataMember]
        public Int32 DocumentId { get; set; }

        /// <summary>
        /// The page number, starting at 1, that is associated with the text.
        /// </summary>
        [DataMember]
        public Int32 PageNumber { get; set; }
    }
}
