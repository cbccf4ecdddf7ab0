namespace Obnevio.QuickFields.Scripting.Events
{
    using Obnevio.BatchProcessor;
    using Obnevio.QuickFields.ComponentModel;
    using Obnevio.QuickFields.Scripting.ComponentModel;

    /// <summary>
    /// Exposes data common to Quick Fields processing-level events and documents.
    /// </summary>
    public class ProcessingArgs : BaseScriptingArgs
    {
        /// <summary>
        /// Retrieves the details associated with the current scanning engine at the time of this event.
        /// </summary>
        public IQFEngineInfo ScanEngine
        {
            // A new EngineInfo is made on each read; it holds no state and reads the engine
            // manager live.
            get { return new EngineInfo(); }
        }

        /// <summary>
        /// Gets a reference to the document which is currently in process.
        /// </summary>
        public Obnevio.QuickFields.Scripting.ICurrentScanDocument CurrentScanDocument
        {
            // Each read wraps the processor's current document in a new object, so caches held by
            // a previous wrapper are not shared; null when nothing is in process.
            get
            {
                if (Obnevio.BatchProcessor.BPManager.Instance.SessionProcessor.CurrentScanDocument != null)
                {
                    return new Obnevio.QuickFields.Scripting.ComponentModel.CurrentScanDocument((Obnevio.QuickFields.ComponentModel.QFDocument)Obnevio.BatchProcessor.BPManager.Instance.SessionProcessor.CurrentScanDocument);
                }
                else
                    return null;
            }
        }

        public bool HasCurrentDocument
        {
            get
            {
                return Obnevio.BatchProcessor.BPManager.Instance.SessionProcessor.CurrentScanDocument != null;
            }
        }

        /// <summary>
        /// Gets the document class of the active document.
        /// </summary>
        public string CurrentDocumentClass
        {
            get
            {
                // An empty string, not null, is returned when no document is in process.
                if (Obnevio.BatchProcessor.BPManager.Instance.SessionProcessor.CurrentScanDocument == null)
                    return string.Empty;
                return Obnevio.BatchProcessor.BPManager.Instance.SessionProcessor.CurrentScanDocument.DocumentClassName;
            }
        }
    }
}
