// Stands in for the repository capture engine: the folder capture engine registered under that
// engine's class ID, with the repository connection properties the client reads (the real engine
// pulls documents from the repository server, which can't be had here).
using System.Runtime.InteropServices;

namespace Obnevio.BatchProcessor.CaptureEngine
{
    [ComVisible(true)]
    [ClassInterface(ClassInterfaceType.None)]
    [Guid("2EDEFE4D-9E16-41AF-8385-B313BB234B32")]
    public class RepositoryCaptureEngine : FolderCaptureEngine
    {
        public RepositoryCaptureEngine()
        {
            this["SERVER"] = string.Empty;
            this["DATABASE"] = string.Empty;
            this["USERNAME"] = string.Empty;
            this["PASSWORD"] = string.Empty;
            this["USESSL"] = false;
            this["USECLOUD"] = false;
            this["USELFDS"] = false;
            this["SAMLTOKEN"] = null;
            this["SESSIONKEY"] = string.Empty;
        }
    }
}
