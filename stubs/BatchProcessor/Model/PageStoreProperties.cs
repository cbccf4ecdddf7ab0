// Stands in for the batch-processing engine's object model: the pages stored with a repository document.
namespace Obnevio.BatchProcessor.ComponentModel
{
    public partial class PageStoreProperties
    {
        public int StoredPageCount { get; set; }
    }
}
