// Stands in for the batch-processing engine's object model: an item with a repository connection (a document class
// that stores to a repository).
namespace Obnevio.BatchProcessor.ComponentModel
{
    public partial interface ISupportConnections
    {
        RepositoryConnection Repository { get; }
    }
}
