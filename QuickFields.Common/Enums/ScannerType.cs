namespace Obnevio.QuickFields
{
    /// <summary>
    /// The capture engine a configuration scans with: a scanner driver family (TWAIN, WIA, ISIS,
    /// a third-party capture control), the repository capture engine, the folder import engine,
    /// print capture, or a source that only brings in existing documents. The parts spelled these
    /// names several ways (Twain, Wia, Id, Obnevio, Universal, LFCapture); the callers use these.
    /// </summary>
    public enum ScannerType
    {
        /// <summary>No engine chosen yet.</summary>
        Custom,
        TWAIN,
        WindowsImageAcquisition,
        ISIS,
        Kofax,
        Obnevio_Capture,
        UniversalCapture,
        ObnevioScanConnect,
        Print_Capture,
        Document,
        Image,
        InMemory,
        Storage
    }
}
