namespace Obnevio.QuickFields.Enums
{
    /// <summary>
    /// Where a workspace's pages come from: a capture engine, or documents that are already there.
    /// The parts name the same engines in several ways (ScanEngine, the start page, the toolbar),
    /// so those names stand as equal members.
    /// </summary>
    public enum ScannerType
    {
        Custom,
        UniversalCapture,
        Universal = UniversalCapture,
        LFCapture,
        Obnevio_Capture = LFCapture,
        Obnevio = LFCapture,
        ObnevioScanConnect,
        TWAIN,
        Twain = TWAIN,
        WIA,
        Wia = WIA,
        WindowsImageAcquisition = WIA,
        ISIS,
        Id = ISIS,
        Kofax,
        Print_Capture,
        Document,
        Image,
        InMemory,
        Storage
    }
}
