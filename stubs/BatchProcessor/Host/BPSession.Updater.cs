// Stands in for the batch-processing designer: an open session as the designer's add-ins see it (an ISession
// built on the session model's Session) and whether an item is the session or one of its classes or documents.
using Obnevio.BatchProcessor.ComponentModel;
using Obnevio.QuickFields.ComponentModel;

namespace Obnevio.BatchProcessor
{
    public partial class BPSession : Session, ISession
    {
        public bool Contains(ISessionItem item)
        {
            return ReferenceEquals(item, this)
                || (item is DocumentClass documentClass && ClassManager.Contains(documentClass))
                || (item is QFDocument document && DocumentManager.GetDocuments().Contains(document));
        }
    }
}
