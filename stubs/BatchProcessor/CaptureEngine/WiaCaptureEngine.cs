// Stands in for the WIA scanner engine: the folder capture engine registered under that engine's class ID.
using System.Runtime.InteropServices;

namespace Obnevio.BatchProcessor.CaptureEngine
{
    [ComVisible(true)]
    [ClassInterface(ClassInterfaceType.None)]
    [Guid("6A7B6BFC-7034-4CB0-8DF3-63B637B7F920")]
    public class WiaCaptureEngine : ScannerCaptureEngine
    {
    }
}
