// Stands in for the batch-processing designer's object model: GetFieldOptions, which fields a field list gives.
namespace Obnevio.BatchProcessor.ComponentModel
{
    public enum GetFieldOptions
    {
        All,
        PartitionedTypeId
    }
}
