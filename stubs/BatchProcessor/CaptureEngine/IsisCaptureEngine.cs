// Stands in for the ISIS scanner engine: the folder capture engine registered under that engine's class ID.
using System.Runtime.InteropServices;

namespace Obnevio.BatchProcessor.CaptureEngine
{
    [ComVisible(true)]
    [ClassInterface(ClassInterfaceType.None)]
    [Guid("F64CBDCF-EA3E-456A-AAE9-2D6CABF5958F")]
    public class IsisCaptureEngine : ScannerCaptureEngine
    {
    }
}
