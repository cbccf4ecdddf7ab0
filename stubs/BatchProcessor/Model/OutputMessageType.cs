// Stands in for the batch-processing engine's object model: the kinds of output message.
namespace Obnevio.BatchProcessor.ComponentModel
{
    public enum OutputMessageType
    {
        Information,
        Warning,
        Error,
        Token,
        ProccessingSummary,
        ProcessName,
        Added,
        Removed,
        Modified,
        Conflict
    }
}
