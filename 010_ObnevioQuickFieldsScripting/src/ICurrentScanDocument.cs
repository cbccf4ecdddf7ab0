namespace Obnevio.QuickFields.Scripting
{
    /// <summary>
    /// This is the document being scanned; it exposes pages and tokens but not fields, tags or
    /// volume.
    /// </summary>
    public interface ICurrentScanDocument : IQFDocumentBase
    {
        #region Properties

        /// <summary>
        /// Gets the page count of the document.
        /// </summary>
        int PageCount { get; }

        /// <summary>
        /// Gets or sets a value indicating whether all the pages finished identification.
        /// </summary>
        bool IsIdentified { get; }

        /// <summary>
        /// Gets or sets a value indicating whether all the pages are bookmarked.
        /// </summary>
        bool IsBookmarked { get; set; }
        #endregion

        #region Methods

        /// <summary>
        /// Gets the <see cref="IDocumentPage"/> with the specified number.
        /// </summary>
        /// <param name="pageNumber">The 1 based page number of the page to get.</param>
        /// <returns>The page for the specified number.</returns>
        IDocumentPage GetPage(int pageNumber);

        #endregion
    }
}
