using System.Collections.Generic;
using System.Runtime.Serialization;
using System.Xml.Serialization;

namespace Obnevio.QuickFields.Connection.Models.Application
{
    /// <summary>
    /// The results of performing a search on an object; e.g.,
    /// DocumentService.Search.
    /// </summary>
    [DataContract(Namespace = "")]
    public class DocumentSearchResult : CountableItem
    {
        /// <summary>
        /// The Id of the matching document.
        /// </summary>
        [DataMember]
        public int DocumentId { get; set; }

        /// <summary>
        /// The Id of the session which published the matching document.
        /// </summary>
        [DataMember]
        public int SessionId { get; set; }

        /// <summary>
        /// An array of the document classes (as integer IDs) applied to the matching
        /// document.
        /// </summary>
        [DataMember]
        public List<int> DocumentClasses { get; set; }

        /// <summary>
        /// The type of match that occurred.
        /// </summary>
        [DataMember]
        public SearchHitType HitType { get; set; }
    }
}
