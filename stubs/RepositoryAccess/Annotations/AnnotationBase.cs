// Stands in for the repository SDK's annotation base (Obnevio.RepositoryAccess.AnnotationBase). The store keeps each
// annotation as JSON with its type name.
using System;
using Newtonsoft.Json;

namespace Obnevio.RepositoryAccess
{
    public abstract class AnnotationBase
    {
        public AnnotationType AnnotationType { get; set; }

        public string Comment { get; set; }

        public bool IsPrivate { get; set; }

        public bool IsProtected { get; set; }

        public int ZOrder { get; set; }

        [JsonProperty]
        public DateTime CreatedUtc { get; internal set; }

        [JsonProperty]
        public AccountReference Creator { get; internal set; }

        [JsonProperty]
        public int EntryId { get; internal set; }

        [JsonProperty]
        public int ItemId { get; internal set; }

        [JsonProperty]
        public DateTime LastModifiedUtc { get; internal set; }

        [JsonProperty]
        public int PageNumber { get; internal set; }

        [JsonProperty]
        public int Version { get; internal set; }

        /// <summary>The session of the page the annotation was read from or added to.</summary>
        [JsonIgnore]
        internal Session Session { get; set; }
    }
}
