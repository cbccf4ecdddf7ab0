// Stands in for the batch-processing engine's object model: a repository volume.
namespace Obnevio.BatchProcessor.ComponentModel
{
    public partial class VolumeProperties : ObnevioItemProperties
    {
        /// <summary>
        /// True when the document takes the volume of its parent folder.
        /// </summary>
        public bool IsFolderVolumeTemplate { get; set; }
    }
}
