// Stands in for the batch-processing engine's object model: a repository entry (document or folder): its path and GUID.
namespace Obnevio.BatchProcessor.ComponentModel
{
    public partial class EntryProperties : ObnevioItemProperties
    {
        public string Path { get; set; }

        public string EntryGuid { get; set; }
    }
}
