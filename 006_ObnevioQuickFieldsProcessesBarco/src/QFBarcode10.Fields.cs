using System;
using System.Drawing;
using System.Drawing.Imaging;

namespace Obnevio.QuickFields.Processes.Barcode
{
    /// <summary>
    /// The symbologies the process reads (the BarcodeType setting), as flags.
    /// </summary>
    [Flags]
    public enum BarcodeTypes : long
    {
        I2Of5 = 0x1L,
        Code39 = 0x2L,
        Code128 = 0x4L,
        Codabar = 0x8L,
        UPCA = 0x10L,
        EAN8 = 0x20L,
        Code93 = 0x40L,
        UPCE = 0x80L,
        EAN13 = 0x100L,
        PDF417 = 0x800L,
        Datamatrix = 0x200000L,
        QRCode = 0x40000000L,
        All = I2Of5 | Code39 | Code128 | Codabar | UPCA | EAN8 | Code93 | UPCE | EAN13 | PDF417 | Datamatrix | QRCode
    }

    public partial class QFBarcode10
    {
        // Setting names as GetCustomProperty and SetCustomProperty compare them (upper case).
        private const string Prop_BarcodeType = "BARCODETYPE";
        private const string Prop_UseChecksum = "USECHECKSUM";
        private const string Prop_Decode = "DECODE";
        private const string Prop_Direction = "DIRECTION";
        private const string Prop_MinLength = "MINLENGTH";

        /// <summary>
        /// Name of a barcode found outside any named zone when the process has no name.
        /// </summary>
        private const string DefaultBarcodeName = "Barcode";

        // Status messages: name and value; name, barcode type and value.
        private const string testInfoFormat = "{0}: {1}";
        private const string barcodeTestFormat = "{0} ({1}): {2}";

        private BarcodeTypes barcodeType;
        private bool useChecksum;
        private bool decode;
        private byte barcodeDirection;
        private byte barcodeMinLength;
        private ImageCodecInfo lzwEncoder;

        internal partial class ZoneInfo
        {
            public string Name { get; private set; }

            public Rectangle Zone { get; private set; }
        }
    }
}
