// Stands in for the capture program's document model (Obnevio.QuickFields.ComponentModel): a capture session as the capture program sees it.
using Obnevio.BatchProcessor;

namespace Obnevio.QuickFields.ComponentModel
{
    public partial class QFSession : BPSession
    {
        public QFSession(string name)
            : base(name)
        {
        }
    }
}
