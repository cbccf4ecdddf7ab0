// Stands in for the batch-processing engine's SDK: the page range of a process ("1,3-5"; empty
// means every page), read as the maker's general library reads it (Obnevio.Collections.PageRange).
namespace Obnevio.BatchProcessor.ComponentModel
{
    public class PageRange : Obnevio.Collections.PageRange
    {
        public bool Contains(int pageNumber)
        {
            return IsInRange(pageNumber);
        }
    }
}
