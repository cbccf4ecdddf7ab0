using Obnevio.QuickFields.Scripting.Events;
using Obnevio.QuickFields.ComponentModel;
using Obnevio.QuickFields.Scripting.Properties;
using Obnevio.QuickFields.Scripting.ComponentModel;

namespace Obnevio.QuickFields.Scripting
{
    /// <summary>
    /// The AfterDocumentProcessedArgs class provides information for the AfterDocumentProcessed event. 
    /// This event is triggered when the last page of a document has been processed and before Obnevio QuickFields sends the finished document to LFBO. This event is triggered only when the CLOSE command has been executed.
    /// </summary>
    public class AfterDocumentProcessedArgs : BaseScriptingArgs, ICancelableScriptEvent
    {
        /// <summary>
        /// Initializes a new instance of the AfterDocumentProcessedArgs class.
        /// </summary>
        internal AfterDocumentProcessedArgs(QFDocument document)
        {
            scanDocument = new CompletedScanDocument(document);
        }

        CompletedScanDocument scanDocument;
        bool sendImmediatelyCanceled = false;
        
        /// <summary>
        /// Document which has been processed.
        /// </summary>
        public ICompletedDocument Document
        {
            get { return scanDocument; }
        }

        /// <summary>
        /// Cancels the forced sending behavior that occurs on the final page of a scan job.
        /// </summary>
        public bool CancelSendImmediately
        {
            get { return sendImmediatelyCanceled; }
            set { sendImmediatelyCanceled = value; }
        }

        /// <summary>
        /// The generic cancel flag is the same field as CancelSendImmediately.
        /// </summary>
        bool ICancelableScriptEvent.Cancel
        {
            get
            {
                return sendImmediatelyCanceled;
            }
            set
            {
                sendImmediatelyCanceled = value;
            }
        }
    }

    /// <summary>
    /// The AfterPageProcessedArgs class provides information for the AfterPageProcessed event. Information about the current document and page are available from this event.
    /// </summary>
    public class AfterPageProcessedArgs : BaseScriptingArgs, IResultScriptEvent<bool>
    {
        /// <summary>
        /// Initializes a new instance of the AfterPageProcessedArgs class.
        /// </summary>
        internal AfterPageProcessedArgs(Obnevio.QuickFields.ComponentModel.QFDocument currentScanDocument, bool isEndOfDocument)
        {
            this.isEndOfDocument = isEndOfDocument;
            this.currentScanDocument = new CurrentScanDocument(currentScanDocument);

            // The current page is the last one in the document; an empty document gives index -1.
            // Page numbers are 1-based, as GetPage takes them.
            int currentPageIndex = currentScanDocument.Count - 1;
            currentPage = new DocumentPage(currentScanDocument[currentPageIndex], currentPageIndex + 1);
        }

        CurrentScanDocument currentScanDocument;
        DocumentPage currentPage;
        bool isEndOfDocument;

        /// <summary>
        /// Gets or sets IsEndOfDocument which aggregates resulting IsEndOfDocument values into a single result. This property returns true when any identification process has determined that the current page is the last page of a document.
        /// </summary>
        public bool IsEndOfDocument
        {
            get { return isEndOfDocument; }
            set { isEndOfDocument = value; }
        }

        /// <summary>
        /// Gets access to details about the document
        /// </summary>
        public ICurrentScanDocument Document
        {
            get { return currentScanDocument; }
        }

        /// <summary>
        /// Gets access to details about the current page.
        /// </summary>
        public IDocumentPage Page
        {
            get { return currentPage; }
        }

        /// <summary>
        /// The generic result maps to IsEndOfDocument, so the value a script sets is the event's
        /// result.
        /// </summary>
        bool IResultScriptEvent<bool>.Result
        {
            get { return isEndOfDocument; }
            set { isEndOfDocument = value; }
        }
    }

    /// <summary>
    /// The BeforeDocumentStoredArgs class provides information for the BeforeDocumentStored event. This event is triggered when the Close command has been executed and before Obnevio QuickFields stores the finished file. This event occurs when a batch or document is being saved for the first time, or if Batch Processor sends the document to an external program.
    /// </summary>
    public class BeforeDocumentStoredArgs : BaseScriptingArgs, ICancelableScriptEvent
    {
        /// <summary>
        /// Initializes a new instance of the BeforeDocumentStoredArgs class.
        /// </summary>
        internal BeforeDocumentStoredArgs(QFDocument document)
        {
            completedDocument = new CompletedScanDocument(document);
        }

        CompletedScanDocument completedDocument;
        bool cancelSending = false;

        /// <summary>
        /// Cancels an imminent document storing or sending event.
        /// </summary>
        public bool CancelSending
        {
            get { return cancelSending; }
            set { cancelSending = value; }
        }

        /// <summary>
        /// The document that will be saved.
        /// </summary>
        public ICompletedDocument Document
        {
            get { return completedDocument; }
        }

        /// <summary>
        /// The generic cancel flag is the same field as CancelSending.
        /// </summary>
        bool ICancelableScriptEvent.Cancel
        {
            get
            {
                return cancelSending;
            }
            set
            {
                cancelSending = value;
            }
        }
    }

}
