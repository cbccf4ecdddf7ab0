/*
 * Pairs a document with the reason for deleting it; the private setters mean both values are fixed
 * once the constructor sets them.
 */
using System;
using Obnevio.QuickFields.Models;

namespace Obnevio.QuickFields.Events
{
    /// <summary>
    /// Asks the document list to delete a document, and why.
    /// </summary>
    public class RequestDeleteDocumentEventData : EventArgs
    {
        /// <summary>
        /// Nothing in this type acts on the reason; handlers of the request decide what each value
        /// means.
        /// </summary>
        public enum DeleteReason
        {
            EmptyDocument,
            LastPageMoved,
            PageDeleted
        }

        /// <summary>
        /// The document is not checked, so a null reaches handlers as it is.
        /// </summary>
        public RequestDeleteDocumentEventData(Document document, DeleteReason reason)
        {
            Document = document;
            Reason = reason;
        }

        public Document Document { get; private set; }

        public DeleteReason Reason { get; private set; }
    }
}
