using System;
using Obnevio.QuickFields.Scripting.Events;
using Obnevio.QuickFields.ComponentModel;
using Obnevio.QuickFields.Scripting.ComponentModel;

namespace Obnevio.QuickFields.Scripting
{
    /// <summary>
    /// The DocumentCreatedArgs class provides information for the DocumentCreated event. Information about the document is available from this event.
    /// </summary>
    public class DocumentCreatedArgs : ProcessingArgs, ICancelableXmlScriptEvent, IXmlScriptEvent
    {
        /// <summary>
        /// Initializes a new instance of the DocumentCreatedArgs class.
        /// </summary>
        internal DocumentCreatedArgs(String documentXml)
            : base()
        {
            this.documentXml = documentXml;
        }

        /// <summary>
        /// The ICreatedDocument object representing document information
        /// </summary>
        public ICreatedDocument Document
        {
            get
            {
                // The document is parsed lazily on first access.
                if (createdDocument == null)
                {
                    createdDocument = new CreatedDocument(documentXml);
                }
                return createdDocument;
            }
        }

        /// <summary>
        /// Set true to cancel the creation event cancel Identification
        /// </summary>
        public bool Cancel
        {
            get { return isCancelled; }
            set { isCancelled = value; }
        }

        /// <summary>
        /// The current document XML. If the DocumentCreated event is canceled, an empty string is returned
        /// </summary>
        public String Xml
        {
            get
            {
                // After the document is accessed, its XML, including script changes, is returned
                // instead of the original.
                if (createdDocument != null)
                {
                    return createdDocument.DocumentXml;
                }
                else
                {
                    return documentXml;
                }
            }
        }

        bool isCancelled;
        CreatedDocument createdDocument;
        string documentXml = string.Empty;
    }
}
