namespace Obnevio.QuickFields.Scripting
{
    /// <summary>
    /// The numeric values are part of the public script contract, so existing members must keep
    /// their numbers.
    /// </summary>
    public enum QFPageFile : int
    {
        Image = 0,
        Text = 1,
        Location = 2,
        Annotation = 3
    }

    /// <summary>
    /// Defines the properties and methods for working with a scripted page.
    /// </summary>
    public interface IQFPageBase : IScriptObject
    {

        #region Properties

        string ImageFile
        {
            get;
        }

        string TextFile
        {
            get;
        }

        string LocationFile
        {
            get;
        }

        string AnnotationFile
        {
            get;
        }

        #endregion

        #region Methods

        /// <summary>
        /// Gets the linked file path based on the PageFile type
        /// </summary>
        /// <param name="pageFile">The PageFile to get</param>
        /// <returns>The file path to the linked file</returns>
        string GetPageFile(QFPageFile pageFile);

        /// <summary>
        /// Gets whether a page file is accessible
        /// </summary>
        /// <param name="pageFile">The PageFile type to check</param>
        /// <returns>True if the page file is accessible, otherwise false</returns>
        bool PageFileExists(QFPageFile pageFile);
        #endregion

    }
}
