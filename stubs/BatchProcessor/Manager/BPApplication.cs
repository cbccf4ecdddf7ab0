// Stands in for the batch-processing engine's object model: the running program as BPManager.Application shows it.
namespace Obnevio.BatchProcessor
{
    public partial class BPApplication
    {
        public BPApplication()
        {
            Name = "Quick Fields";
        }

        public string Name { get; set; }

        /// <summary>
        /// True when the program runs unattended: it shows no dialogs.
        /// </summary>
        public bool IsSilent { get; set; }
    }
}
