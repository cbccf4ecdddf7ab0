using System.Collections.Generic;

namespace Obnevio.QuickFields.Runtime
{
    /// <summary>
    /// A document in the Quick Fields execution flow: an ordered list of <see cref="RuntimePage"/>s and, for an
    /// electronic document, the file it came from.
    /// </summary>
    public class RuntimeDocument : RuntimeItem
    {
        private readonly List<RuntimePage> pages = new List<RuntimePage>();

        /// <summary>
        /// Gets or sets the name of the document.
        /// </summary>
        public string Name { get; set; }

        /// <summary>
        /// Gets the pages of the document in order.
        /// </summary>
        public List<RuntimePage> Pages
        {
            get { return this.pages; }
        }

        /// <summary>
        /// Gets or sets the path of the electronic file of the document, if it has one.
        /// </summary>
        public string ElectronicDocumentFile { get; set; }

        /// <summary>
        /// Gets the name of the document class that created the document (the token _DocumentClass_).
        /// </summary>
        public string DocumentClass
        {
            get { return GetToken("_DocumentClass_") as string; }
        }

        /// <summary>
        /// Appends a page to the document.
        /// </summary>
        public void AddPage(RuntimePage page)
        {
            this.pages.Add(page);
        }

        /// <summary>
        /// Removes a page from the document.
        /// </summary>
        public bool RemovePage(RuntimePage page)
        {
            return this.pages.Remove(page);
        }
    }
}
