// Stands in for the batch-processing engine's object model: a page: its image, text, location and annotation files,
// its tokens and its bookmark, in the document it belongs to (Parent).
namespace Obnevio.BatchProcessor.ComponentModel
{
    public partial class Page
    {
        private readonly TokenDictionary tokens = new TokenDictionary();

        public string ImageFile { get; set; }

        public string TextFile { get; set; }

        public string LocationFile { get; set; }

        public string AnnotationFile { get; set; }

        public TokenDictionary Tokens
        {
            get { return tokens; }
        }

        public bool IsBookmarked { get; set; }

        /// <summary>
        /// The document that holds the page; null for a page on its own.
        /// </summary>
        public object Parent { get; set; }
    }
}
