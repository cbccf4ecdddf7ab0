// Stands in for the capture program's document model (Obnevio.QuickFields): the capture program's manager: the capture session open
// in the engine.
using Obnevio.BatchProcessor;
using Obnevio.QuickFields.ComponentModel;

namespace Obnevio.QuickFields
{
    public static partial class QFManager
    {
        /// <summary>
        /// The engine's current session when it is a capture session, else null.
        /// </summary>
        public static QFSession CurrentSession
        {
            get { return BPManager.Instance.CurrentSession as QFSession; }
        }
    }
}
