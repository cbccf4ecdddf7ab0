/*
 * Holds per-class page counts and identification flags; a class counts as fixed-length only when
 * MaxPageCount is above zero.
 */
namespace Obnevio.QuickFields.Runtime.Tasks
{
    class DocumentClassInfo
    {
        public int Rank { get; set; }
        public int PageCount { get; set; }
        public int MaxPageCount { get; set; }
        public bool IsFixedPageLength { get { return MaxPageCount > 0; } }
        public bool HasFirstPageIdentifications { get; set; }
        public bool HasEndPageIdentifications { get; set; }
    }
}
