// Stands in for the batch-processing designer's object model: SortFieldMethods, the order of a field list.
namespace Obnevio.BatchProcessor.ComponentModel
{
    public enum SortFieldMethods
    {
        Rank,
        Alphabetical
    }
}
