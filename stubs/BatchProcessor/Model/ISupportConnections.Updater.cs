// Stands in for the batch-processing engine's object model: how an item with a repository connection connects
// (its profile, the values the factory reads, the factory).
namespace Obnevio.BatchProcessor.ComponentModel
{
    public partial interface ISupportConnections
    {
        ConnectionProfile ConnectionProfile { get; }

        ConnectionInfo ConnectionInfo { get; }

        ConnectionFactory ConnectionFactory { get; }
    }
}
