// Stands in for the print capture engine: the folder capture engine registered under that engine's class ID.
using System.Runtime.InteropServices;

namespace Obnevio.BatchProcessor.CaptureEngine
{
    [ComVisible(true)]
    [ClassInterface(ClassInterfaceType.None)]
    [Guid("5275509F-5609-4C5F-BE1C-FC42BD050CE9")]
    public class PrintCaptureEngine : FolderCaptureEngine
    {
    }
}
