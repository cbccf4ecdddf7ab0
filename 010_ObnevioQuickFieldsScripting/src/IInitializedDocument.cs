namespace Obnevio.QuickFields.Scripting
{
    /// <summary>
    /// This interface represents an initialized document.
    /// </summary>
    public interface IInitializedDocument : IQFDocumentBase
    {
        /// <summary>
        /// Gets the field values for all of the fields associated with this document.
        /// </summary>
        IQFFieldValues Fields { get; }

        /// <summary>
        /// Gets the tags associated with the document.
        /// </summary>
        IQFTags Tags { get; }

        /// <summary>
        /// Gets the volume of the document.
        /// </summary>
        IQFVolume Volume { get; }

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

        /// <summary>
        /// Gets or sets the name of the document.
        /// </summary>
        string DocumentName { get; set; }

        /// <summary>
        /// Gets the <see cref="IDocumentPage"/> with the specified number.
        /// </summary>
        /// <param name="pageNumber">The 1 based page number of the page to get.</param>
        /// <returns>The page for the specified number.</returns>
        IDocumentPage GetPage(int pageNumber);
    }
}
