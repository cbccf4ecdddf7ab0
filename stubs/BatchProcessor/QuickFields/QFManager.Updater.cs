// Stands in for the designer's session model: the capture add-ins' access to the designer.
namespace Obnevio.QuickFields
{
    public static partial class QFManager
    {
        public static Obnevio.BatchProcessor.BPManager BPManager
        {
            get { return Obnevio.BatchProcessor.BPManager.Instance; }
        }
    }
}
