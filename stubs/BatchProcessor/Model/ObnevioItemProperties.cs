// Stands in for the batch-processing engine's object model: the properties every repository item has (name, id,
// the repository it is in); the base of the entry, template, volume, tag and field properties.
namespace Obnevio.BatchProcessor.ComponentModel
{
    public partial class ObnevioItemProperties
    {
        public ObnevioItemProperties()
        {
        }

        public string Name { get; set; }

        public int Id { get; set; }

        public string Repository { get; set; }
    }
}
