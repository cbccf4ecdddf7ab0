using System;
using Obnevio.QuickFields.Models;

namespace Obnevio.QuickFields.Events
{
    /// <summary>
    /// Storing a document failed; the document stays in the local store.
    /// </summary>
    public class StoreDocumentErrorArgs : EventArgs
    {
        public StoreDocumentErrorArgs(Document document, Exception error)
        {
            Document = document;
            Error = error;
        }

        public Document Document { get; private set; }

        public Exception Error { get; private set; }
    }
}
