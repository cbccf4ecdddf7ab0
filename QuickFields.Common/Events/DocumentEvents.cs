using System;
using System.Collections.Generic;
using Microsoft.Practices.Prism.PubSubEvents;
using Obnevio.QuickFields.Models;

namespace Obnevio.QuickFields.Events
{
    /// <summary>
    /// What changed in a document. Two naming sets are in use (Name/DocumentName, Fields/DocumentFields/
    /// PropertyUpdated, Validation/DocumentValidation, Path/DocPath); each pair is one flag.
    /// </summary>
    [Flags]
    public enum DocumentChanges
    {
        Name = 0x1,
        DocumentName = Name,
        Path = 0x2,
        DocPath = Path,
        Template = 0x4,
        Fields = 0x8,
        DocumentFields = Fields,
        PropertyUpdated = Fields,
        Tag = 0x10,
        Text = 0x20,
        Messages = 0x40,
        Status = 0x80,
        ReviewState = 0x100,
        CustomReviewState = 0x200,
        PageCount = 0x400,
        DocumentClass = 0x800,
        Save = 0x1000,
        Validation = 0x2000,
        DocumentValidation = Validation,
        DocumentPageNavigation = 0x4000,
        All = 0x7FFF
    }

    /// <summary>
    /// A document was created: by processing, or by splitting one in the UI (FromSplit).
    /// </summary>
    public class DocumentCreatedEventArgs : EventArgs
    {
        public DocumentCreatedEventArgs(Document document, bool fromSplit)
        {
            Document = document;
            FromSplit = fromSplit;
        }

        public Document Document { get; private set; }

        public bool FromSplit { get; private set; }
    }

    /// <summary>
    /// A document changed. NeedsSave asks the local store to save it again; the source is the
    /// object that changed it, so that it can ignore its own notices.
    /// </summary>
    public class DocumentUpdatedEventArgs : EventArgs
    {
        private readonly object source;

        public DocumentUpdatedEventArgs(Document document, DocumentChanges changes, object source, bool refreshFieldValues)
            : this(document, changes, null, source, refreshFieldValues)
        {
        }

        /// <param name="changesData">The names of what changed (for example field names), kept under the changes.</param>
        public DocumentUpdatedEventArgs(Document document, DocumentChanges changes, IEnumerable<string> changesData, object source, bool refreshFieldValues)
        {
            Document = document;
            Changes = changes;
            this.source = source;
            NeedsSave = refreshFieldValues;
            ChangesData = new Dictionary<DocumentChanges, object>();
            if (changesData != null)
            {
                ChangesData[changes] = changesData;
            }
        }

        public Document Document { get; private set; }

        public DocumentChanges Changes { get; private set; }

        public Dictionary<DocumentChanges, object> ChangesData { get; private set; }

        public bool NeedsSave { get; private set; }

        public bool IsSource(object candidate)
        {
            return ReferenceEquals(source, candidate);
        }
    }

    public class DocumentCreatedEvent : PubSubEvent<DocumentCreatedEventArgs> { }

    public class DocumentUpdatedEvent : PubSubEvent<DocumentUpdatedEventArgs> { }

    /// <summary>A document was read from the local store.</summary>
    public class DocumentLoadedEvent : PubSubEvent<Document> { }

    /// <summary>A document was written to the local store.</summary>
    public class DocumentSavedEvent : PubSubEvent<Document> { }

    /// <summary>A document was stored in the repository.</summary>
    public class DocumentStoredEvent : PubSubEvent<Document> { }

    /// <summary>A document was removed from the local store.</summary>
    public class DocumentRemovedEvent : PubSubEvent<Document> { }

    public class DocumentsLoadingStartEvent : PubSubEvent<object> { }

    public class DocumentsLoadingEndEvent : PubSubEvent<object> { }

    public class BatchLoadingStartEventArgs : EventArgs
    {
        public BatchLoadingStartEventArgs(int documentCount)
        {
            DocumentCount = documentCount;
        }

        public int DocumentCount { get; private set; }
    }

    public class BatchLoadingStartEvent : PubSubEvent<BatchLoadingStartEventArgs> { }

    public class BatchLoadingEndEvent : PubSubEvent<object> { }
}
