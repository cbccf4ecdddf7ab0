using System;

namespace Obnevio.QuickFields.Events
{
    /// <summary>
    /// The document area switched between the single-document view and the list/thumbnails.
    /// </summary>
    public class DocumentViewChangedEventArgs : EventArgs
    {
        public DocumentViewChangedEventArgs(bool isSingleDocumentView)
        {
            IsSingleDocumentView = isSingleDocumentView;
        }

        public bool IsSingleDocumentView { get; private set; }
    }
}
