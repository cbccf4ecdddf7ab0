// Stands in for the batch-processing designer: the repository's error numbers that the designer names.
namespace Obnevio.BatchProcessor
{
    public static class ErrorCodes
    {
        public const int DBENGINE_TEMPLATE_NOT_FOUND = 9015;
        public const int DBENGINE_FIELD_NOT_FOUND = 9016;
        public const int DBENGINE_TAG_NOT_FOUND = 9077;
        public const int DBENGINE_STAMP_DOES_NOT_EXIST = 9120;
    }
}
