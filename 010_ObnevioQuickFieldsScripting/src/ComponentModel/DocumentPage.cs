namespace Obnevio.QuickFields.Scripting.ComponentModel
{
    using Obnevio.BatchProcessor.ComponentModel;

    internal class DocumentPage : QFScriptedPageBase, IDocumentPage
    {
        private int pageNumber;
        private bool canSetPages;

        public DocumentPage(Page page, int pageNumber)
            : base(page)
        {
            this.pageNumber = pageNumber;
            // Pages built with this constructor can always change their files.
            canSetPages = true;
        }

        public DocumentPage(Page page, int pageNumber, bool canSetPages)
            : base(page)
        {
            this.pageNumber = pageNumber;
            this.canSetPages = canSetPages;
        }

        /// <summary>
        /// Gets the page number of the page.
        /// </summary>
        public int PageNumber
        {
            get { return pageNumber; }
            set { pageNumber = value; }
        }

        /// <summary>
        /// Sets the filename for the different page components.
        /// </summary>
        /// <param name="pageFile">The page component that has changed.</param>
        /// <param name="newPath">The new filename of the page component.</param>
        public void SetPageFile(QFPageFile pageFile, string newPath)
        {
            // Read-only pages ignore changes silently instead of throwing.
            if (canSetPages == false) // read-only. ignore.
                return;

            // Unknown page file kinds change nothing, but the parent is still marked modified.
            switch (pageFile)
            {
                case QFPageFile.Image:
                    Page.ImageFile = newPath;
                    break;
                case QFPageFile.Text:
                    Page.TextFile = newPath;
                    break;
                case QFPageFile.Location:
                    Page.LocationFile = newPath;
                    break;
                case QFPageFile.Annotation:
                    Page.AnnotationFile = newPath;
                    break;
            }
            IStorageItem parentItem = Page.Parent as IStorageItem;
            if (parentItem != null)
                parentItem.MarkModified();
        }
    }
}
