using System;
using System.Runtime.Serialization;
using System.Xml.Serialization;

namespace Obnevio.QuickFields.Connection.Models.Application
{
    /// <summary>
    /// Object-oriented representation of a page in a document.
    /// </summary>
    [DataContract(Namespace = "")]
    public class Page : CountableItem
    {
        /// <summary>
        /// The number of the page, relative to the beginning of the document,
        /// starting at 1.
        /// </summary>
        [DataMember]
        public Int32 PageNumber { get; set; }

        /// <summary>
        /// The id of the document to which the page belongs.
        /// </summary>
        [DataMember]
        public Int32 DocumentId { get; set; }

        /// <summary>
        /// The image content of the page.
        /// </summary>
        [DataMember]
        public Image Image { get; set; }

        /// <summary>
        /// The text content of the page.
        /// </summary>
        [DataMember]
        public Text Text { get; set; }
    }
}
