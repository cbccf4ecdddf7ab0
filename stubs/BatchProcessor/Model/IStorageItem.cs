// Stands in for the batch-processing engine's object model: an item saved with the session, marked when changed.
namespace Obnevio.BatchProcessor.ComponentModel
{
    public interface IStorageItem
    {
        void MarkModified();
    }
}
