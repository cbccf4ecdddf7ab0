// Stands in for the TWAIN scanner engine: the folder capture engine registered under that engine's class ID.
using System.Runtime.InteropServices;

namespace Obnevio.BatchProcessor.CaptureEngine
{
    [ComVisible(true)]
    [ClassInterface(ClassInterfaceType.None)]
    [Guid("71A16DA0-384F-4781-90B5-B0ADCBADC16B")]
    public class TwainCaptureEngine : ScannerCaptureEngine
    {
    }
}
