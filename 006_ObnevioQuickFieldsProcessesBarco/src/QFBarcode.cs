/*
 * Reads barcodes from a batch page's image file and stores the decoded values as tokens on the
 * page. Settings come from XML via LoadProperties or one by one via the custom-property accessors,
 * and OnProcess applies them to a BarcodeReader before each scan. OnProcess gives the reader a
 * file whose extension matches the page's image type, copying or converting it first if needed.
 * When zones are configured, barcodes are kept only if they lie wholly inside one, and they are
 * named after that zone. Values are grouped by name into one token per name, and an empty token is
 * added when nothing is found.
 */
namespace Obnevio.QuickFields.Processes.Barcode
{
    using System;
    using System.Runtime.InteropServices;
    using BPINTERFACES81Lib;
    using Obnevio.BatchProcessor.ComponentModel;
    using Microsoft.Win32;
    using SoftekBarcodeNet;
    using System.Collections.Generic;
    using System.Drawing;
    using System.Linq;
    using System.Drawing.Imaging;
    using System.IO;
    using System.Globalization;

    [ClassInterface(ClassInterfaceType.None)]
    [Guid("01D69737-6465-4EB4-A083-1D15D322F589")]
    [ProgId("QFBarcode.BPProcessEx.1")]
    [ComVisible(true)]
    public partial class QFBarcode : BPProcess, IBPProcessEx
    {
        #region Public Methods

        /// <summary>
        /// Expects the reader on the process element: its Name attribute is read first, then the
        /// next element's Range attribute, and two reads move to the first Property element. Each
        /// Property is matched by its Name attribute and unknown names are skipped. The zone
        /// definitions must follow the last Property, because ZoneManager.LoadProperties is handed
        /// the same reader at that position. Any failure, including a bad number or boolean, is
        /// rethrown as a COMException carrying only the message.
        /// </summary>
        public override void LoadProperties(IBPXMLMarkup pXMLMarkup)
        {
            try
            {
                IBPXmlReader reader = (IBPXmlReader)pXMLMarkup;
                this.Name = reader.GetAttribute("Name");
                
                reader.Read();
                this.PageRange.Range = reader.GetAttribute("Range");
                pXMLMarkup.GetCurrentElementName();
                reader.Read();
                reader.Read();

                    while (reader.Name == "Property")
                    {
                        string propertyName = reader.GetAttribute("Name");
                        reader.Read();
                        switch (propertyName)
                        {
                            case "BarcodeType":
                                string strBarcodeType = reader.ReadElementContentAsString();
                                // The text is parsed as an invariant-culture integer and cast to
                                // the flags enum, so a combined value selects several symbologies.
                                this.barcodeType = (BarcodeTypes)long.Parse(strBarcodeType, CultureInfo.InvariantCulture);
                                break;
                            case "UseCheckSum":
                                string strUseChecksum = (reader.ReadElementContentAsString()).ToLowerInvariant();
                                this.useChecksum = bool.Parse(strUseChecksum);
                                break;
                            case "Decode":
                                string strDecode = (reader.ReadElementContentAsString()).ToLowerInvariant();
                                this.decode = bool.Parse(strDecode);
                                break;
                            case "Direction":
                                // The cast from long to byte keeps only the low 8 bits, so an
                                // out-of-range value such as 257 silently becomes 1.
                                this.barcodeDirection = (byte)reader.ReadElementContentAsLong();
                                break;
                            case "MinLength":
                                this.barcodeMinLength = (byte)reader.ReadElementContentAsLong();
                                break;
                        }
                        // Moves past the closing tag so the while test sees the next sibling
                        // element.
                        reader.Read();
                    }

                        reader.Read();
                        this.ZoneManager.LoadProperties(pXMLMarkup);
                        reader.Read();
                    

                
            }
            catch (Exception ex)
            {
                throw new COMException(ex.Message, -2147221498);
            }
        }

        public override void SaveProperties(IBPXMLMarkup xmlWriter)
        {
            
        }

        #endregion Public Methods

        #region Constructors

        /// <summary>
        /// Defaults match an empty property set: direction 1, which SetScanDirection turns into
        /// scan direction 5, minimum length 4, no symbology flags, no checksum and decoding on.
        /// </summary>
        public QFBarcode()
            : base(true)
        {
            this.barcodeDirection = 1;
            this.barcodeMinLength = 4;
            this.barcodeType = 0;
            this.useChecksum = false;
            this.decode = true;
            
        }

        #endregion Constructors

        #region Protected Methods

        /// <summary>
        /// A context with no page is treated as success and does nothing. Reader setup, file
        /// preparation and scanning are wrapped so that any exception becomes a COMException. Token
        /// creation runs only after the scan has finished and the temporary file is gone.
        /// </summary>
        protected override bool OnProcess(IBPContext context)
        {
            if (context.Page == null)
            {
                return true;
            }

            IBPPageEx currentPage = context.Page;
            IBPTokenManager tokenManager = currentPage.GetTokenManager();
            Dictionary<string, List<object>> tokenValues = new Dictionary<string, List<object>>();

            try
            {
                using (BarcodeReader barcodeReader = new BarcodeReader())
                {
                    barcodeReader.LicenseKey = "YOUR-BARCODE-LICENSE-KEY";
                    SetBarcodeType(barcodeReader);
                    SetScanDirection(barcodeReader);
                    barcodeReader.MinLength = barcodeMinLength;
                    // MultipleRead lets ScanBarCode return a count of every barcode found, not
                    // just the first.
                    barcodeReader.MultipleRead = true;
                    string fileToDecode = currentPage.Image.Filename;
                    bool fileIsTemp = false;
                    int imageFormat = 0;
                    try
                    {
                        // If the image has no readable IMAGETYPE, the exception is swallowed and
                        // imageFormat stays 0, so the file is scanned as it is.
                        imageFormat = (int)context.Page.Image["IMAGETYPE"];
                    }
                    catch
                    {
                    }
                    if (imageFormat > 0)
                    {
                        switch ((BPImageOutputEnum)imageFormat)
                        {
                            case BPImageOutputEnum.bpImageOutputTIFF:
                            case BPImageOutputEnum.bpImageOutputTIFF_G4:
                            case BPImageOutputEnum.bpImageOutputTIFF_JPEG:
                            case BPImageOutputEnum.bpImageOutputTIFF_LZW:
                                if (!fileToDecode.EndsWith("tif", StringComparison.InvariantCultureIgnoreCase) &&
                                    !fileToDecode.EndsWith("tiff", StringComparison.InvariantCultureIgnoreCase))
                                {
                                    fileIsTemp = true;
                                    // The copy is named after the original plus the new extension,
                                    // for example page.img becomes page.img.tif. File.Copy does
                                    // not overwrite, so if that name already exists it throws and
                                    // the outer catch reports a COMException.
                                    fileToDecode = MakeTempFile(fileToDecode, ".tif");
                                }
                                break;
                            case BPImageOutputEnum.bpImageOutputJPG:
                                if (!fileToDecode.EndsWith("jpg", StringComparison.InvariantCultureIgnoreCase) &&
                                    !fileToDecode.EndsWith("jpeg", StringComparison.InvariantCultureIgnoreCase))
                                {
                                    fileIsTemp = true;
                                    fileToDecode = MakeTempFile(fileToDecode, ".jpg");
                                }
                                break;
                            case BPImageOutputEnum.bpImageOutputPNG:
                                // On any conversion error ConvertPngToTiff returns the input name,
                                // so fileIsTemp stays false and the original PNG is scanned.
                                string convertedFile = ConvertPngToTiff(fileToDecode);
                                fileIsTemp = !string.Equals(convertedFile, fileToDecode, StringComparison.OrdinalIgnoreCase);
                                fileToDecode = convertedFile;
                                break;
                        }
                    }

                    try
                    {
                    int retVal = barcodeReader.ScanBarCode(fileToDecode);
                    ZoneInfo[] zones = GetZoneRects(context.Page.Image);
                    bool useZones = zones.Length > 0;
                    // Barcode indices are 1-based, so the loop runs from 1 to retVal inclusive. A
                    // count of zero or less skips it.
                    for (int i = 1; i < retVal + 1; ++i)
                    {
                        // Without zones every barcode takes the process Name. With zones the name
                        // comes from CheckRect, and a barcode outside every zone is dropped.
                        string barcodeName = useZones ? string.Empty : this.Name;
                        if (!useZones || CheckRect(barcodeReader.GetBarStringRect(i), zones, out barcodeName))
                        {
                            if (string.IsNullOrEmpty(barcodeName))
                            {
                                // Falls back to DefaultBarcodeName plus the index, so with an
                                // empty Name the third barcode is named DefaultBarcodeName
                                // followed by 3.
                                barcodeName = string.Format("{0}{1}", DefaultBarcodeName, i);
                            }

                            // Barcodes with the same name collect in one list, so one token can
                            // hold several values.
                            if (tokenValues.ContainsKey(barcodeName))
                            {
                                tokenValues[barcodeName].Add(barcodeReader.GetBarString(i));
                            }
                            else
                            {
                                tokenValues[barcodeName] = new List<object>();
                                tokenValues[barcodeName].Add(barcodeReader.GetBarString(i));
                            }
                            ReportBarcodeValue(context.Page, barcodeName, barcodeReader.GetBarString(i), barcodeReader.GetBarStringType(i));
                        }
                    }

                    }
                    finally
                    {
                        // The delete sits in finally so a copied or converted file is removed even
                        // when scanning throws. The page's own file is never deleted, because
                        // fileIsTemp is set only when a new file was made.
                        if (fileIsTemp)
                        {
                            File.Delete(fileToDecode);
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                throw new COMException(ex.Message, -2147221507);
            }


            if (tokenValues.Count > 0)
            {
                foreach (KeyValuePair<string, List<object>> pair in tokenValues)
                {
                    IBPToken newToken = CreateToken(pair.Key);

                    // One value gives a token of type 2 holding the string. Two or more give type
                    // 514 holding an object array in scan order.
                    if (pair.Value.Count == 1)
                    {
                        newToken.TokenType = 2;
                        newToken.TokenValueEx = pair.Value[0] as string;
                    }
                    else
                    {
                        newToken.TokenType = 514;
                        newToken.TokenValueEx = pair.Value.ToArray();
                    }
                    tokenManager.AddToken(newToken);
                }
            }
            else
            {
                // When nothing was kept, whether no barcodes were found or all lay outside the
                // zones, one empty string token under the process Name still goes out. Passing
                // null as the type selects the shorter message format.
                AddToken(tokenManager, this.Name, string.Empty, BPTokenDataType.bpTokenDataTypeString, 
                    BPTokenType.bpTokenTypeProcess);
                ReportBarcodeValue(context.Page, this.Name, string.Empty, null);
            }

            return true;
        }

        protected override object GetCustomProperty(string propertyName)
        {
            // Names are upper-cased before they are compared with the Prop_ constants. Any other
            // name throws a COMException.
            switch (propertyName.ToUpperInvariant())
            {
                case Prop_BarcodeType:
                    return barcodeType;

                case Prop_Decode:
                    return decode;

                case Prop_Direction:
                    return barcodeDirection;

                case Prop_MinLength:
                    return barcodeMinLength;

                case Prop_UseChecksum:
                    return useChecksum;

                default:
                    throw new COMException("Invalid property: " + propertyName);
            }
        }

        protected override void SetCustomProperty(string propertyName, object propertyValue)
        {
            switch (propertyName.ToUpperInvariant())
            {
                case Prop_BarcodeType:
                    // Unlike LoadProperties, Convert.ToByte throws OverflowException for values
                    // above 255 instead of truncating them.
                    barcodeType = (BarcodeTypes)Convert.ToInt64(propertyValue);
                    break;

                case Prop_Decode:
                    this.decode = Convert.ToBoolean(propertyValue);
                    break;

                case Prop_Direction:
                    this.barcodeDirection = Convert.ToByte(propertyValue);
                    break;

                case Prop_MinLength:
                    this.barcodeMinLength = Convert.ToByte(propertyValue);
                    break;

                case Prop_UseChecksum:
                    this.useChecksum = Convert.ToBoolean(propertyValue);
                    break;

                default:
                    throw new COMException("Invalid property: " + propertyName);
            }
        }

        #endregion Protected Methods

        #region Private Methods

        /// <summary>
        /// Scans the installed image decoders for one whose FormatID matches the requested format
        /// and caches the first match in lzwEncoder. Once cached, that codec is returned for any
        /// later format argument. Null is returned, and nothing cached, when no codec matches.
        /// </summary>
        private ImageCodecInfo GetEncoder(ImageFormat format)
        {
            if (lzwEncoder == null)
            {
                foreach (ImageCodecInfo encoder in ImageCodecInfo.GetImageDecoders())
                {
                    if (encoder.FormatID == format.Guid)
                    {
                        lzwEncoder = encoder;
                        return encoder;
                    }
                }
                return null;
            }
            else
            {
                return lzwEncoder;
            }
            
        }

        /// <summary>
        /// Writes an LZW-compressed TIFF copy next to the source, named source plus .tif, and
        /// returns its path. Every exception is swallowed and the original path is returned, which
        /// callers use to tell whether a new file exists.
        /// </summary>
        private string ConvertPngToTiff(string imageFileName)
        {
            try
            {
                string newFileName = MakeTempFile(imageFileName, ".tif");
                EncoderParameters parms = new EncoderParameters(1);
                long val = (long)EncoderValue.CompressionLZW;
                EncoderParameter parm = new EncoderParameter(Encoder.Compression, val);
                parms.Param[0] = parm;
                using (Image img = Image.FromFile(imageFileName))
                {
                    img.Save(newFileName, GetEncoder(ImageFormat.Tiff), parms);
                }
                return newFileName;
            }
            catch
            {
            }
            return imageFileName;
        }
        /// <summary>
        /// Maps the stored flags onto the reader's switches. Code25ni, Databar, Numeric and
        /// PatchCodes are enabled only when barcodeType equals All exactly, not when they are
        /// merely part of a combination. One PDF417 flag turns on both PDF417 and MicroPDF417.
        /// Checksum checks need both the symbology flag and useChecksum, and ExtendedCode39 is tied
        /// to decode.
        /// </summary>
        private void SetBarcodeType(BarcodeReader barcodeReader)
        {
            barcodeReader.ReadCodabar = (barcodeType.HasFlag(BarcodeTypes.Codabar));
            barcodeReader.ReadCode128 = (barcodeType.HasFlag(BarcodeTypes.Code128));
            barcodeReader.ReadCode25 = (barcodeType.HasFlag(BarcodeTypes.I2Of5));
            barcodeReader.ReadCode25ni = (barcodeType == BarcodeTypes.All);
            barcodeReader.ReadCode39 = (barcodeType.HasFlag(BarcodeTypes.Code39));
            barcodeReader.ReadCode93 = (barcodeType.HasFlag(BarcodeTypes.Code93));
            barcodeReader.ReadDatabar = (barcodeType == BarcodeTypes.All);
            barcodeReader.ReadDataMatrix = (barcodeType.HasFlag(BarcodeTypes.Datamatrix));
            barcodeReader.ReadEAN13 = (barcodeType.HasFlag(BarcodeTypes.EAN13));
            barcodeReader.ReadEAN8 = (barcodeType.HasFlag(BarcodeTypes.EAN8));
            barcodeReader.ReadMicroPDF417 = (barcodeType.HasFlag(BarcodeTypes.PDF417));
            barcodeReader.ReadNumeric = (barcodeType == BarcodeTypes.All);
            barcodeReader.ReadPatchCodes = (barcodeType == BarcodeTypes.All);
            barcodeReader.ReadPDF417 = (barcodeType.HasFlag(BarcodeTypes.PDF417));
            barcodeReader.ReadQRCode = (barcodeType.HasFlag(BarcodeTypes.QRCode));
            barcodeReader.ReadUPCA = (barcodeType.HasFlag(BarcodeTypes.UPCA));
            barcodeReader.ReadUPCE = (barcodeType.HasFlag(BarcodeTypes.UPCE));
            barcodeReader.Code25Checksum = barcodeType.HasFlag(BarcodeTypes.I2Of5) && useChecksum;
            barcodeReader.Code39Checksum = barcodeType.HasFlag(BarcodeTypes.Code39) && useChecksum;
            barcodeReader.ExtendedCode39 = barcodeType.HasFlag(BarcodeTypes.Code39) && decode;
            if (barcodeReader.ReadCodabar)
            {
                barcodeReader.ShowCodabarStartStop = 0;
            }
        }

        /// <summary>
        /// Turns the stored direction code into the reader's ScanDirection mask. Codes 1, 16 and 17
        /// give 5, codes 2, 8 and 10 give 10, and every other code, such as 3 or 0, falls through
        /// to 15. No code is in both lists, so the result is always 5, 10 or 15.
        /// </summary>
        private void SetScanDirection(BarcodeReader barcodeReader)
        {
            int direction = 0;
            switch (barcodeDirection)
            {
                case 1:
                case 16:
                case 17:
                    direction = direction | 5;
                    break;
            }

            switch (barcodeDirection)
            {
                case 2:
                case 8:
                case 10:
                    direction = direction | 10;
                    break;
            }

            if (direction == 0)
            {
                direction = 15;
            }
            barcodeReader.ScanDirection = direction;
        }

        /// <summary>
        /// Builds pixel rectangles for every configured zone, in ZoneManager order. Pixel zones are
        /// used as stored. Other units are converted on a copy from GetZoneCopy, using image width
        /// and height for percent zones and DPI otherwise. If reading the image metrics fails, they
        /// stay 0 and the converted rectangle is computed from zeros. The image is unloaded in
        /// finally whether or not it was loaded before the call.
        /// </summary>
        private ZoneInfo[] GetZoneRects(IBPImageFile image)
        {
            List<ZoneInfo> zoneRects = new List<ZoneInfo>();
            bool pageLoaded = false;
            int imageWidth = 0, imageHeight = 0, imageHorzRes = 0, imageVertRes = 0;
            for (int i = 0; i < this.ZoneManager.GetZoneCount(); ++i)
            {
                IBPZoneEx zone = this.ZoneManager.GetZone(i);

                if (zone.Units != ZoneExUnitEnum.bpZoneExUnitPixels)
                {
                    if (!pageLoaded)
                    {
                        try
                        {
                            if (!image.IsLoaded())
                            {
                                image.LoadImageIntoMemory();
                            }
                            imageWidth = (int)image["WIDTH"];
                            imageHeight = (int)image["HEIGHT"];
                            imageHorzRes = (int)image["XDPI"];
                            imageVertRes = (int)image["YDPI"];
                        }
                        catch
                        {
                        }
                        finally
                        {
                            image.UnloadImage(false);
                        }
                    }

                    zone = this.ZoneManager.GetZoneCopy(i);
                    if (zone.Units == ZoneExUnitEnum.bpZoneExUnitPercent)
                    {
                        zone.Convert(ZoneExUnitEnum.bpZoneExUnitPixels, imageWidth, imageHeight);
                    }
                    else
                    {
                        zone.Convert(ZoneExUnitEnum.bpZoneExUnitPixels, imageHorzRes, imageVertRes);
                    }
                }
                if (zone != null)
                {
                    zoneRects.Add(new ZoneInfo(zone.Name, new Rectangle(zone.Left, zone.Top, zone.Width, zone.Height)));
                }
            }

            return zoneRects.ToArray();
        }

        /// <summary>
        /// Returns the name of the first zone, in array order, that wholly contains the barcode
        /// rectangle, so with overlapping zones the earlier one wins. If no zone matches, the name
        /// is empty and the result false.
        /// </summary>
        private bool CheckRect(Rectangle barcodeRect, ZoneInfo[] zones, out string barcodeName)
        {
            for (int i = 0; i < zones.Length; ++i)
            {
                if (Contains(zones[i].Zone, barcodeRect))
                {
                    barcodeName = zones[i].Name;
                    return true;
                }
            }
            barcodeName = string.Empty;
            return false;
        }

        /// <summary>
        /// Containment is inclusive on all edges. For zone (0,0,100,50) and barcode (10,10,90,40),
        /// Right is 100 and Bottom is 50, which are still inside. A barcode crossing any edge is
        /// rejected.
        /// </summary>
        private bool Contains(Rectangle zone, Rectangle barcodeRect)
        {
            if ((barcodeRect.Top >= zone.Top && barcodeRect.Bottom <= zone.Top + zone.Height &&
                 barcodeRect.Left >= zone.Left && barcodeRect.Right <= zone.Left + zone.Width))
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// The optional barcodeType parameter hides the field of the same name. A null or empty
        /// type selects testInfoFormat with name and value, while any other type selects
        /// barcodeTestFormat with name, type and value.
        /// </summary>
        private void ReportBarcodeValue(IBPPageEx page, string name, string value, string barcodeType = null)
        {
            string message;
            if (string.IsNullOrEmpty(barcodeType))
            {
                message = string.Format(testInfoFormat, name, value);
            }
            else
            {
                message = string.Format(barcodeTestFormat, name, barcodeType, value);
            }
            base.PrintInformationMessage(message, page);
        }

        /// <summary>
        /// Appends the extension to the full existing name instead of replacing it, and returns the
        /// new path. The caller owns the copy and must delete it.
        /// </summary>
        private string MakeTempFile(string imageFileName, string extension)
        {
            string newFileName = imageFileName + extension;
            File.Copy(imageFileName, newFileName);
            
            return newFileName;
        }

        #endregion Private Methods

        #region Nested Classes

        internal partial class ZoneInfo
        {
            /// <summary>
            /// Pairs a zone's name with its pixel rectangle for CheckRect and Contains.
            /// </summary>
            public ZoneInfo(string name, Rectangle rect)
            {
                Name = name;
                Zone = rect;
            }
        }
        #endregion Nested Classes
    }
}
