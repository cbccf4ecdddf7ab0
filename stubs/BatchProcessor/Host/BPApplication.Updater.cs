// Stands in for the batch-processing designer: where the running designer keeps its settings.
namespace Obnevio.BatchProcessor
{
    public partial class BPApplication
    {
        public AppInfo AppInfo { get; } = new AppInfo();
    }
}
