namespace Obnevio.QuickFields.Scripting
{
    /// <summary>
    /// Defines the methods and properties available for a quick fields document page.
    /// </summary>
    public interface IDocumentPage : IQFPageBase
    {
        #region Properties
		
		/// <summary>
        /// Gets the page number of the page.
        /// </summary>
		int PageNumber { get; }

        /// <summary>
        /// Gets or sets a value indicating whether this instance is bookmarked.
        /// </summary>
        bool IsBookmarked { get; set; }
		
        /// <summary>
        /// Sets the ArContent file associated with the page
        /// </summary>
        /// <param name="pageFile">The PageFile to set</param>
        /// <param name="newPath">The path for the newly set file</param>
        void SetPageFile(QFPageFile pageFile, string newPath);
		#endregion
    }
}
