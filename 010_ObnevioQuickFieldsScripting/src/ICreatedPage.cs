namespace Obnevio.QuickFields.Scripting
{
    /// <summary>
    /// Represents a new page document created by another page document.
    /// </summary>
    public interface ICreatedPage : IQFPageBase, IUpdateableObject
    {
        /// <summary>
        /// Gets the tokens associated with the created page.
        /// </summary>
        IQFTokens Tokens { get; }
    }
}
