namespace Obnevio.QuickFields.Processes.PDF
{
    /// <summary>
    /// Represents the result of a PDF field validation.
    /// </summary>
    public enum PDFFieldResult
    {
        /// <summary>
        /// The regular expression is invalid.
        /// </summary>
        InvalidRegEx = 0,

        /// <summary>
        /// The index is used more than once.
        /// </summary>
        DuplicateIndex = 1,

        /// <summary>
        /// The index is invalid.
        /// </summary>
        InvalidIndex = 2,

        /// <summary>
        /// No index is given.
        /// </summary>
        NoIndex = 3,

        /// <summary>
        /// An unknown error occurred.
        /// </summary>
        UnknownError = 4
    }
}
