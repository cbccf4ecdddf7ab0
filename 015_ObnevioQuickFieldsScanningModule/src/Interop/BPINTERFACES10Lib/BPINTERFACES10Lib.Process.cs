// Stands in for the rest of the batch-processing engine's "10" type library (BPINTERFACES10Lib):
// the interfaces the process plug-ins (001, 006) and the scanning module (015) call that the
// NoPIA subset beside this file lacks. The engine's GUIDs and DispIds for these are not known
// here, so they are plain managed interfaces that the engine stand-in (stubs/BatchProcessor)
// implements; only the members the callers use are declared.
using System;
using System.Runtime.CompilerServices;

namespace Interop.BPINTERFACES10Lib
{
    public enum DialogExTypeEnum
    {
        bpDialogExSetup = 0,
        bpDialogExOptions = 1,
        bpDialogExAdvancedOptions = 2
    }

    public enum BPTokenDataType
    {
        bpTokenDataTypeString = 0,
        bpTokenDataTypeBoolean = 1,
        bpTokenDataTypeInteger = 2,
        bpTokenDataTypeDateTime = 3
    }

    /// <summary>
    /// Token type flags; the values are those the session runtime (009) reads back.
    /// </summary>
    [Flags]
    public enum BPTokenType
    {
        bpTokenTypeUndefined = 0x0,
        bpTokenTypeGlobal = 0x1,
        bpTokenTypeProcess = 0x2,
        bpTokenTypePage = 0x4,
        bpTokenTypeDocument = 0x8,
        bpTokenTypeMultiValueMask = 0x200,
        bpTokenTypeArray = 0x200
    }

    public enum BPStatusMessageType
    {
        bpStatusTypeError = 1,
        bpStatusTypeWarning = 2,
        bpStatusTypeInformation = 3
    }

    public enum BPImageOutputEnum
    {
        bpImageOutputTIFF = 1,
        bpImageOutputTIFF_G4 = 2,
        bpImageOutputTIFF_JPEG = 3,
        bpImageOutputTIFF_LZW = 4,
        bpImageOutputJPG = 5,
        bpImageOutputPNG = 6
    }

    public enum ZoneExUnitEnum
    {
        bpZoneExUnitPixels = 0,
        bpZoneExUnitPercent = 1,
        bpZoneExUnitInches = 2
    }

    public interface IBPAnnotationFile
    {
        string Filename { get; set; }
    }

    /// <summary>
    /// Status messages of a document or page; the engine shows them in its log.
    /// </summary>
    public interface IBPStatusMessages
    {
        void AddMessage(string message, BPStatusMessageType messageType);
    }

    public interface IBPDocumentEx
    {
        string Name { get; }

        /// <summary>
        /// The path of the document's electronic file (for instance a PDF), or empty.
        /// </summary>
        string ElectronicFile { get; }

        /// <summary>
        /// Document properties by name (GEODATA, GEOTEXT).
        /// </summary>
        [IndexerName("Properties")]
        string this[string name] { get; }

        IBPTokenManager GetTokenManager();

        IBPStatusMessages GetStatusMessages();

        int GetPageCount();

        /// <summary>
        /// Pages are numbered from 1.
        /// </summary>
        IBPPageEx GetPage(int pageNumber);
    }

    /// <summary>
    /// What a process runs on: a document, or a page (then Document is null).
    /// </summary>
    public interface IBPContext
    {
        IBPDocumentEx Document { get; }

        IBPPageEx Page { get; }
    }

    /// <summary>
    /// The engine's cursor over a process's settings XML.
    /// </summary>
    public interface IBPXMLMarkup
    {
        string GetCurrentElementName();

        string ReadAttribute(string name);
    }

    /// <summary>
    /// The reader side of the same markup object (XmlReader semantics).
    /// </summary>
    public interface IBPXmlReader
    {
        string Name { get; }

        string GetAttribute(string name);

        bool Read();

        string ReadElementContentAsString();

        long ReadElementContentAsLong();
    }

    public interface IBPZoneEx
    {
        string Name { get; set; }

        int Left { get; set; }

        int Top { get; set; }

        int Width { get; set; }

        int Height { get; set; }

        ZoneExUnitEnum Units { get; set; }

        /// <summary>
        /// Converts the zone to the given unit; the two numbers are the image's width and height
        /// in pixels for percent zones, or its horizontal and vertical resolution otherwise.
        /// </summary>
        void Convert(ZoneExUnitEnum units, int x, int y);
    }

    /// <summary>
    /// The interface the engine calls on a process it created by ProgId.
    /// </summary>
    public interface IBPProcessEx
    {
        string Name { get; set; }

        void LoadProperties(IBPXMLMarkup pXMLMarkup);

        void SaveProperties(IBPXMLMarkup pXMLMarkup);

        bool Process(IBPContext pContext);

        object GetProperty(string name);

        void SetProperty(string name, object value);
    }
}
