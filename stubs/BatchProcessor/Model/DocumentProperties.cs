// Stands in for the batch-processing engine's object model: a repository document: its template, volume and stored
// pages.
namespace Obnevio.BatchProcessor.ComponentModel
{
    public partial class DocumentProperties : EntryProperties
    {
        private readonly PageStoreProperties pageStore = new PageStoreProperties();

        public TemplateProperties Template { get; set; }

        public VolumeProperties Volume { get; set; }

        public PageStoreProperties PageStore
        {
            get { return pageStore; }
        }
    }
}
