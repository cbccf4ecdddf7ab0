// Stands in for the batch-processing designer's object model: TagType.
namespace Obnevio.BatchProcessor.ComponentModel
{
    public enum TagType
    {
        InfoTag,
        SecurityTag,
        Personal,
        Public
    }
}
