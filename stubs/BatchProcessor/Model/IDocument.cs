// Stands in for the batch-processing engine's object model: a document of pages with its tokens.
namespace Obnevio.BatchProcessor.ComponentModel
{
    public interface IDocument
    {
        TokenDictionary Tokens { get; }

        int Count { get; }

        Page this[int index] { get; }

        /// <summary>
        /// The 0-based index of the page, or -1 when the page is not in the document.
        /// </summary>
        int IndexOf(Page page);
    }
}
