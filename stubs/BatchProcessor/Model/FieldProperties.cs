// Stands in for the batch-processing engine's object model: a repository field definition.
namespace Obnevio.BatchProcessor.ComponentModel
{
    public partial class FieldProperties : ObnevioItemProperties
    {
    }
}
