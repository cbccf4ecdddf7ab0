// Stands in for the capture program's engine proxies (Obnevio.QuickFields.Processes.Proxies): the proxy of
// the file-system capture engine (ProgId FileScan81.BPEngineEx.1).
using Interop.BPINTERFACES10Lib;
using Obnevio.BatchProcessor.ComponentModel;

namespace Obnevio.QuickFields.Processes.Proxies
{
    public partial class UniversalCaptureProxy : EngineProxy
    {
        public UniversalCaptureProxy(IBPEngineEx engine)
            : base("Universal Capture", engine)
        {
        }

        public override string ScanDirectory
        {
            get { return (string)BPEngineEx.Properties["SEARCHDIRECTORY"]; }
        }
    }
}
