// Stands in for the batch-processing designer (host program): AddInExecutionResult.
namespace Obnevio.BatchProcessor
{
    public enum AddInExecutionResult
    {
        Success,
        Failure
    }
}
