// Stands in for the batch-processing engine's object model: the session processor, which holds the document being
// scanned and processed.
using Obnevio.QuickFields.ComponentModel;

namespace Obnevio.BatchProcessor
{
    public partial class SessionProcessor
    {
        /// <summary>
        /// The document in process; null between documents.
        /// </summary>
        public QFDocument CurrentScanDocument { get; set; }
    }
}
