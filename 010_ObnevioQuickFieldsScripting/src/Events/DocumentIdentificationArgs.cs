namespace Obnevio.QuickFields.Scripting.Events
{
    using Obnevio.BatchProcessor.ComponentModel;
    using Obnevio.QuickFields.ComponentModel;
    using Obnevio.QuickFields.Scripting.ComponentModel;

    /// <summary>
    /// Event argument for the DocumentIdentified event. This event is only available to scripting implementations at the Session level.
    /// DocumentUnidentifiedArgs also descends from this class.
    /// </summary>
    public class DocumentIdentificationArgs : BaseScriptingArgs, IResultScriptEvent<object>
    {
        private CurrentScanDocument document;

        internal DocumentIdentificationArgs(QFDocument document)
        {
            this.document = new CurrentScanDocument(document);
        }

        /// <summary>
        /// Gets if the document has been identified by the IDR.
        /// </summary>
        public bool IsIdentified
        {
            get { return document.DocumentObject.IsIdentified; }
        }
        /// <summary>
        /// Setting Result replaces the wrapper with a new one around the given document; the value
        /// must be a QFDocument or the cast throws.
        /// </summary>
        object IResultScriptEvent<object>.Result
        {
            get
            {
                return document.DocumentObject;
            }
            set
            {
                this.document = new CurrentScanDocument((Obnevio.QuickFields.ComponentModel.QFDocument)value);
            }
        }

        /// <summary>
        /// Gets a reference to the document representing the current scan document.
        /// </summary>
        public ICurrentScanDocument Document
        {
            get { return document; }
        }

        /// <summary>
        /// Reassigns the document.
        /// </summary>
        /// <param name="documentClass">The name of the document class to assign the document.</param>
        /// <returns>True if the document was reassigned, or false otherwise.</returns>
        public bool ReassignDocument(string documentClass)
        {
            // Reuses the document's own tokens when the caller supplies none.
            return ReassignDocument(documentClass, document.DocumentObject.Tokens);            
        }

        /// <summary>
        /// Reassigns the document.
        /// </summary>
        /// <param name="documentClass">The name of the document class to assign the document.</param>
        /// <param name="tokens">The tokens to use.</param>
        /// <returns>True if the document was reassigned, or false otherwise.</returns>
        public bool ReassignDocument(string documentClass, TokenDictionary tokens)
        {
            // The class name is matched ignoring case, and the first match in the class manager
            // wins; false means no class had that name.
            foreach (QFDocumentClass dc in Obnevio.BatchProcessor.BPManager.Instance.CurrentSession.ClassManager)
            {
                if (string.Equals(dc.Name, documentClass, System.StringComparison.OrdinalIgnoreCase))
                {
                    QFDocument newDoc = dc.AssignDocument(document.DocumentObject, tokens);
                    // Keeps this wrapper object and points it at the reassigned document, which
                    // also drops its cached fields, tags and tokens.
                    document.AssignDocumentObject(newDoc);
                    return true;
                }
            }
            return false;
        }
    }
}
