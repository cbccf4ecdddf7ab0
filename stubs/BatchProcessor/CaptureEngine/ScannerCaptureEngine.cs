// Stands in for the scanner driver engines (TWAIN, WIA, ISIS, third-party control): the folder
// capture engine with the paper and colour properties a scanner reports. Its "feeder" is the folder
// named by SEARCHDIRECTORY.
namespace Obnevio.BatchProcessor.CaptureEngine
{
    public abstract class ScannerCaptureEngine : FolderCaptureEngine
    {
        protected ScannerCaptureEngine()
        {
            // Paper sizes as the driver's own terms; the first flag of each list is the only
            // source and colour format offered.
            this["PAPERSIZESSTRINGS"] = new[] { "Letter", "Legal", "A4" };
            this["PAPERSIZESTRING"] = "Letter";
            this["PAPERSOURCES"] = 1;
            this["PAPERSOURCE"] = 1;
            this["COLORFORMATS"] = 1;
            this["COLORFORMAT"] = 1;
        }
    }
}
