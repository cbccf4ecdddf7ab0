// Stands in for the batch-processing designer: ErrorCode, general repository error numbers.
namespace Obnevio.BatchProcessor
{
    public static class ErrorCode
    {
        public const int EntryNotFound = 9001;
    }
}
