// Stands in for the third-party capture control engine: the folder capture engine registered under that engine's class ID.
using System.Runtime.InteropServices;

namespace Obnevio.BatchProcessor.CaptureEngine
{
    [ComVisible(true)]
    [ClassInterface(ClassInterfaceType.None)]
    [Guid("EB508653-50BD-4A13-8175-E4B096631B7B")]
    public class KofaxCaptureEngine : ScannerCaptureEngine
    {
    }
}
