// Stands in for the batch-processing engine's object model: an item that belongs to a session.
namespace Obnevio.BatchProcessor
{
    public interface ISessionItem
    {
    }
}
