using System;
using System.Runtime.Serialization;
using System.Xml.Serialization;

namespace Obnevio.QuickFields.Connection.Models.Application
{
    /// <summary>
    /// Container for the definition of a document class, which is a template
    /// used to categorize and extract meta-data from documents.
    /// </summary>
    [DataContract(Namespace = "")]
    public class DocumentClass : NamedItem
    {
        /// <summary>
        /// A simple text comment that describes the purpose and contents of
        /// the document class.
        /// </summary>
        [DataMember]
        public String Description { get; set; }
    }
}
