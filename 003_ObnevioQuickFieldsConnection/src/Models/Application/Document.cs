using System;
using System.Collections.Generic;
using System.Runtime.Serialization;
using System.Xml.Serialization;

namespace Obnevio.QuickFields.Connection.Models.Application
{
    /// <summary>
    /// A class for object oriented communication with the documents in the
    /// repository.
    /// </summary>
    [DataContract(Namespace = "")]
    public class Document : NamedItem
    {
        /// <summary>
        /// The number of pages in the document.
        /// </summary>
        [DataMember]
        public Int32 PageCount { get; set; }

        /// <summary>
        /// The file extension for the document.
        /// </summary>
        [DataMember]
        public String Extension { get; set; }

        /// <summary>
        /// The name of the document class, taken from the blueprint, that was
        /// applied to the document at import time.
        /// </summary>
        [DataMember]
        public String DocumentClass { get; set; }

        /// <summary>
        /// The id of the document class, taken from the blueprint, that was
        /// applied to the document at import time.
        /// </summary>
        [DataMember]
        public Int32 DocumentClassId { get; set; }

        /// <summary>
        /// The path to the document on the hard disc in file system
        /// format.
        /// </summary>
        [DataMember]
        public String Path { get; set; }

        /// <summary>
        /// The volume on which the document resides.
        /// </summary>
        [DataMember]
        public String Volume { get; set; }

        /// <summary>
        /// The name of the template that generated the document.
        /// </summary>
        [DataMember]
        public String Template { get; set; }

        /// <summary>
        /// The name of the session that generated the document.
        /// </summary>
        [DataMember]
        public String Session { get; set; }

        /// <summary>
        /// The id of the session, taken from the blueprint, that generated the
        /// document.
        /// </summary>
        [DataMember]
        public Int32 SessionId { get; set; }

        /// <summary>
        /// The names of the electronic distribution labels that have been
        /// applied to the document.
        /// </summary>
        [DataMember]
        public List<String> Labels { get; set; }

        /// <summary>
        /// The batch instance ID indicating the batch of documents the document came from.
        /// </summary>
        [DataMember]
        public String BatchId { get; set; }

        /// <summary>
        /// The approval state of the document.
        /// </summary>
        [DataMember]
        public DocumentApprovalState State { get; set; }

        /// <summary>
        /// The number of errors with which the document is marked.
        /// </summary>
        [DataMember]
        public Int32 Errors { get; set; }

        /// <summary>
        /// The number of warnings with which the document is marked.
        /// </summary>
        [DataMember]
        public Int32 Warnings { get; set; }

        /// <summary>
        /// The number of informational messages with which the document is
        /// marked.
        /// </summary>
        [DataMember]
        public Int32 InformationalMessages { get; set; }

        /// <summary>
        /// The service id for the document.
        /// </summary>
        [DataMember]
        public Int32 ServiceId { get; set; }

        /// <summary>
        /// The entity tag is updated on document updates.
        /// </summary>
        [DataMember]
        public String ETag { get; set; }

        /// <summary>
        /// An identifier that identifies the reviewer of the document.
        /// </summary>
        [DataMember]
        public Int32 ReviewerId { get; set; }

        /// <summary>
        /// The identifiers of all pending reviewers.
        /// </summary>
        [DataMember]
        public List<Int32> PendingReviewers { get; set; }

        /// <summary>
        /// The identifiers of all approved reviewers.
        /// </summary>
        [DataMember]
        public List<Int32> ApprovedReviewers { get; set; }
    }
}
