// Stands in for the batch-processing engine's object model: a repository tag definition.
namespace Obnevio.BatchProcessor.ComponentModel
{
    public partial class TagProperties : ObnevioItemProperties
    {
    }
}
