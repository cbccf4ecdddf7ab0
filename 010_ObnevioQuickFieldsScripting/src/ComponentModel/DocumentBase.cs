namespace Obnevio.QuickFields.Scripting.ComponentModel
{
    using Obnevio.BatchProcessor.ComponentModel;
    using Obnevio.QuickFields.ComponentModel;
    using System;

    /// <summary>
    /// A wrapper holds either a live document or its XML; XML is parsed into a document lazily by
    /// EnsureDocument.
    /// </summary>
    internal class DocumentBase : BaseScriptObject, IQFDocumentInternal
    {
        private string documentXml;
        [NonSerialized]
        private QFDocument document;
        private QFTokens documentTokens;
        private ScriptedFields fields;
        private ScriptedTags tags;

        /// <summary>
        /// Initializes a new instance of <see cref="DocumentBase"/>.
        /// </summary>
        /// <param name="documentXml">The new document in XML format.</param>
        protected DocumentBase(string documentXml)
        {
            this.documentXml = documentXml;
        }

        /// <summary>
        /// Initializes a new instance of <see cref="DocumentBase"/>.
        /// </summary>
        /// <param name="document">The document represented by the scripted document.</param>
        protected DocumentBase(QFDocument document)
        {
            // Null XML here means Update never writes XML back for wrappers built from a live
            // document.
            this.document = document;
            this.documentXml = null;
        }

        /// <summary>
        /// Retrieves a reference to the tokens defined for the document.
        /// </summary>
        public IQFTokens Tokens
        {
            get
            {
                EnsureDocument();
                // Tokens are copied once and cached, with the document as the storage item so
                // edits mark it modified.
                if (documentTokens == null && document != null)
                {
                    // return actual token values as stored by the document
                    documentTokens = new QFTokens(document.Tokens);
                    documentTokens.StorageItem = document;
                }
                return documentTokens;
            }
        }

        /// <summary>
        /// Gets if the document has been identified.
        /// </summary>
        public bool IsIdentified
        {
            get
            {
                EnsureDocument();
                // With no document at all, identified and bookmarked both read as true.
                return document == null || document.IsIdentified;
            }
        }

        /// <summary>
        /// Gets or sets if the document is bookmarked.
        /// </summary>
        public bool IsBookmarked
        {
            get
            {
                EnsureDocument();
                return document == null || document.IsBookmarked;
            }
            set
            {
                EnsureDocument();
                // The setter dereferences the document, so it throws when the wrapper has neither
                // a document nor XML.
                document.IsBookmarked = value;
                document.MarkModified();
            }
        }

        /// <summary>
        /// Gets the document class of the document.
        /// </summary>
        public string DocumentClassName
        {
            get
            {
                EnsureDocument();
                if (document == null)
                    return string.Empty;

                return document.DocumentClassName;
            }
        }

        /// <summary>
        /// Retrieves the document in XML format.
        /// </summary>
        public string DocumentXml
        {
            get { return documentXml; }
        }

        /// <summary>
        /// Retrieves a reference to the fields defined for the document.
        /// </summary>
        public IQFFieldValues Fields
        {
            get
            {
                // Fields, Tags, Volume, PageCount and DocumentName read DocumentObject, which
                // parses the XML of an XML-built wrapper first.
                if (fields == null)
                    fields = new ScriptedFields(DocumentObject);
                return fields;
            }
        }

        /// <summary>
        /// Retrieves a reference to values related to the volume.
        /// </summary>
        public IQFVolume Volume
        {
            get { return new ScriptedVolume(DocumentObject); }
        }

        /// <summary>
        /// Retrieves a reference to the tags defined for the document.
        /// </summary>
        public IQFTags Tags
        {
            get
            {
                if (tags == null)
                    tags = new ScriptedTags(DocumentObject);
                return tags;
            }
        }

        /// <summary>
        /// Retrieves the number of pages.
        /// </summary>
        public int PageCount
        {
            get
            {
                if (DocumentObject != null)
                    return DocumentObject.Count;
                // -1 means no document is loaded; an empty document returns 0.
                return -1;
            }
        }

        /// <summary>
        /// Gets or sets the document name.
        /// </summary>
        public string DocumentName
        {
            get
            {
                if (DocumentObject != null)
                    return DocumentObject.Name;
                return null;
            }
            set
            {
                if (DocumentObject != null)
                {
                    DocumentObject.Name = value;
                    DocumentObject.MarkModified();
                }
            }
        }

        /// <summary>
        /// Gets a <see cref="DocumentPage"/> of the page number.
        /// </summary>
        /// <param name="pageNumber">The page number.</param>
        /// <returns>The scripted page object.</returns>
        public IDocumentPage GetPage(int pageNumber)
        {
            // Page numbers are 1-based: pageNumber 1 reads index 0, and out-of-range numbers throw
            // from the indexer.
            return new DocumentPage(DocumentObject[pageNumber - 1], pageNumber);
        }

        /// <summary>
        /// Retrieves the actual document being represented by the scripted document.
        /// </summary>
        protected internal QFDocument DocumentObject
        {
            get
            {
                EnsureDocument();
                return document;
            }
        }

        /// <summary>
        /// Causes changes made to a document to be committed.
        /// </summary>
        public virtual void Update()
        {
            // Refreshes the XML only for wrappers that started from XML and have since been
            // parsed.
            if (document != null && documentXml != null)
                documentXml = PageConverter.SaveDocument(document);
        }

        /// <summary>
        /// Serializes the actual document being represented by the scripted document into XML format.
        /// </summary>
        /// <returns>The XML that represents the actual document.</returns>
        public override string ToString()
        {
            // A live document is serialized fresh on each call; otherwise the stored XML, or an
            // empty string if there is neither.
            if (document != null)
                return PageConverter.SaveDocument(document);
            else if (documentXml != null)
                return documentXml;
            else
                return string.Empty;
        }

        /// <summary>
        /// Assigns the document.
        /// </summary>
        /// <param name="newDocument">The class of the document.</param>
        internal void AssignDocumentObject(QFDocument newDocument)
        {
            // Cached tags, fields and tokens belong to the old document and are cleared so they
            // rebuild from the new one.
            document = newDocument;
            tags = null;
            fields = null;
            documentTokens = null;
        }

        /// <summary>
        /// Ensures that the scripted document is up to date.
        /// </summary>
        protected virtual void EnsureDocument()
        {
            // Parses the XML only once; after that the parsed document is used and the XML is not
            // read again.
            if (document == null)
            {
                if (documentXml != null)
                    document = QFDocument.CreateFromPublishedXml(documentXml);
            }
        }

        #region IQFDocumentBase Members
        /// <summary>
        /// Gets the document managed by Quick Fields that corresponds the scripted document.
        /// </summary>
        Obnevio.BatchProcessor.ComponentModel.IDocument IQFDocumentInternal.ActualDocument
        {
            get { return document; }
        }

        #endregion
    }
}
