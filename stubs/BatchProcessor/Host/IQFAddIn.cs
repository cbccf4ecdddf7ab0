// Stands in for the batch-processing designer (host program): IQFAddIn, an add-in the designer runs on an item.
namespace Obnevio.BatchProcessor
{
    public interface IQFAddIn
    {
        AddInFlags Flags { get; }

        AddInExecutionResult Execute(AddinExecutionContext executionContext);
    }
}
