namespace Obnevio.QuickFields.Runtime
{
    /// <summary>
    /// A page in the Quick Fields execution flow with the files the process engine reads and writes.
    /// </summary>
    public class RuntimePage : RuntimeItem
    {
        /// <summary>
        /// Gets or sets the image file of the page.
        /// </summary>
        public string ImageFile { get; set; }

        /// <summary>
        /// Gets or sets the text file of the page.
        /// </summary>
        public string TextFile { get; set; }

        /// <summary>
        /// Gets or sets the word location file of the page.
        /// </summary>
        public string LocationFile { get; set; }

        /// <summary>
        /// Gets or sets the annotation file of the page.
        /// </summary>
        public string AnnotationFile { get; set; }

        /// <summary>
        /// Gets or sets the electronic file of the document this page starts.
        /// </summary>
        public string ElectronicFile { get; set; }

        /// <summary>
        /// Gets or sets the page number within its document, starting at 1.
        /// </summary>
        public int PageNumber { get; set; }

        /// <summary>
        /// Gets or sets whether an identification process recognized the page as the first page of a document.
        /// </summary>
        public bool IsIdentified { get; set; }

        /// <summary>
        /// Gets or sets whether the page starts a document.
        /// </summary>
        public bool IsStartOfDocument { get; set; }

        /// <summary>
        /// Gets or sets whether the page ends its document.
        /// </summary>
        public bool IsEndPage { get; set; }

        /// <summary>
        /// Gets or sets whether a process removed the page.
        /// </summary>
        public bool RemovePage { get; set; }
    }
}
