// Stands in for the batch-processing engine's object model: a repository template; one without a name is the empty
// template (no template).
namespace Obnevio.BatchProcessor.ComponentModel
{
    public partial class TemplateProperties : ObnevioItemProperties
    {
        public bool IsEmptyTemplate
        {
            get { return string.IsNullOrEmpty(Name); }
        }
    }
}
