namespace Obnevio.QuickFields.Scripting
{
    using Obnevio.QuickFields.Scripting.ComponentModel;
    using Obnevio.QuickFields.Scripting.Events;

    /// <summary>
    /// Event argument for the PageCreated event.
    /// </summary>
    public class PageCreatedArgs : ProcessingArgs, ICancelableXmlScriptEvent
    {
        /// <summary>
        /// The page wrapper is built lazily from the XML, so pageXml stays the source until a
        /// script first reads Page.
        /// </summary>
        private bool isCancelled = false;
        private QFScriptedCreatedPage page;
        private string pageXml = string.Empty;

        internal PageCreatedArgs(string pageXml)
        {
            this.pageXml = pageXml;
        }

        /// <summary>
        /// Gets the new page.
        /// </summary>
        public ICreatedPage Page
        {
            get
            {
                if (page == null)
                    page = new QFScriptedCreatedPage(pageXml);
                return page;
            }
        }

        /// <summary>
        /// Gets or sets if the creation of the page should be cancelled.
        /// </summary>
        public bool Cancel
        {
            get { return isCancelled; }
            set { isCancelled = value; }
        }

        /// <summary>
        /// Once Page has been read, the wrapper's OutputXml is returned so script edits are carried
        /// back; if Page was never read, the original XML is returned unchanged.
        /// </summary>
        string IXmlScriptEvent.Xml
        {
            get
            {
                if (page != null)
                    return page.OutputXml;
                return pageXml;
            }
        }
    }
}
