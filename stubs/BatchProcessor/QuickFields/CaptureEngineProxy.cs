// Stands in for the capture program's engine proxies (Obnevio.QuickFields.Processes.Proxies): the proxy of
// the repository capture engine (ProgId LFCE.BPEngineEx.1).
using Interop.BPINTERFACES10Lib;
using Obnevio.BatchProcessor.ComponentModel;

namespace Obnevio.QuickFields.Processes.Proxies
{
    public partial class CaptureEngineProxy : EngineProxy
    {
        public CaptureEngineProxy(IBPEngineEx engine)
            : base("Capture Engine", engine)
        {
        }

        public override string ScanDirectory
        {
            get { return (string)BPEngineEx.Properties["SEARCHFOLDER"]; }
        }
    }
}
