using System;
using Obnevio.QuickFields.Scripting.Events;
using Obnevio.QuickFields.ComponentModel;
using Obnevio.QuickFields.Scripting.ComponentModel;

namespace Obnevio.QuickFields.Scripting
{
    /// <summary>
    /// The BeforePageIdentifiedArgs provides information for the BeforePageIdentified event which occurs before Obnevio QuickFields checks if a page is part of an existing document.
    /// </summary>
    public class BeforePageIdentifiedArgs : ProcessingArgs, ICancelableXmlScriptEvent, IXmlScriptEvent
    {
        /// <summary>
        /// Initializes a new instance of the BeforePageIdentifiedArgs class.
        /// </summary>
        internal BeforePageIdentifiedArgs(String pageContextXml, bool shouldIdentifyPage, int currentDocumentLength)
            : base()
        {
            this.pageXml = pageContextXml;
            this.currentDocumentLength = currentDocumentLength;
            this.shouldIdentifyPage = shouldIdentifyPage;
        }

        /// <summary>
        /// Page which is identified
        /// </summary>
        public ICreatedPage Page
        {
            get
            {
                // The page object is built from the XML on first access only; until then no
                // parsing happens.
                if (page == null)
                {
                    page = new QFScriptedCreatedPage(pageXml);
                }
                return page;
            }
        }

        bool ICancelableXmlScriptEvent.Cancel
        {
            get { return isCancelled; }
            set { isCancelled = value; }
        }

        /// <summary>
        /// Gets value indicating whether this is the first page of a document.
        /// </summary>
        public bool ShouldIdentifyPage
        {
            get { return shouldIdentifyPage; }
        }

        bool isCancelled;
        QFScriptedCreatedPage page;
        string pageXml = string.Empty;
        int currentDocumentLength = 0;
        bool shouldIdentifyPage = false;

        #region Script Members

        /// <summary>
        /// Set this property to false to prevent page identification for this page.
        /// </summary>
        public bool RunIdentificationProcesses
        {
            get
            {
                // Inverse of the cancel flag: setting this false is the same as cancelling.
                return !isCancelled;
            }
            set
            {
                isCancelled = !value;
            }
        }

        /// <summary>
        /// The current index of the page being processed, a number of uncompleted and incomplete pages in the scan job.
        /// </summary>
        public int CurrentDocumentLength
        {
            get
            {
                return currentDocumentLength;
            }
            set
            {
                currentDocumentLength = value;
            }
        }

        string IXmlScriptEvent.Xml
        {
            get
            {
                // Once the page is accessed, its output XML, with any script changes, replaces the
                // original XML.
                if (page != null)
                {
                    return page.OutputXml;
                }
                else
                {
                    return pageXml;
                }
            }
        }

        #endregion Script Members
    }
}
