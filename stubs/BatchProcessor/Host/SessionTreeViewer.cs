// Stands in for the batch-processing designer: SessionTreeViewer, the session tree window.
namespace Obnevio.BatchProcessor
{
    public class SessionTreeViewer
    {
        public void RemoveItem(object item)
        {
        }
    }
}
