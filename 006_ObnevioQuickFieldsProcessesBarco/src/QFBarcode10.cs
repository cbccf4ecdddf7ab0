/*
 * Reads barcodes from a batch page image and publishes each decoded value as a named token on that
 * page. Settings come from the process XML in LoadProperties or through the custom property
 * accessors, and OnProcess turns them into reader flags and a scan direction before scanning. The
 * image is first copied or converted when its file extension does not match its recorded type.
 * When zones are defined, a barcode is kept only if its rectangle fits fully inside a zone, and it
 * takes that zone's name. Values that share a name are grouped into one token, which becomes an
 * array when the group holds more than one value.
 */
using Interop.BPINTERFACES10Lib;
using SoftekBarcodeNet;
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Runtime.InteropServices;

namespace Obnevio.QuickFields.Processes.Barcode
{
    #region Enumerations

    /// <summary>
    /// Barcode Enumerations.
    /// </summary>
    [Flags]
    enum QFBarcodeType : long
    {
        /// <summary>
        /// Bit flags that can be OR-ed together, so a value such as 0x6 selects both Code39 and
        /// Code128.
        /// </summary>
        None = 0x0L,
        CodeI25 = 0x1L,
        Code39 = 0x2L,
        Code128 = 0x4L,
        Codabar = 0x8L,
        UPCA = 0x10L,
        EAN8 = 0x20L,
        Code93 = 0x40L,
        UPCE = 0x80L,
        EAN13 = 0x100L,
        AddOn2 = 0x200L,
        AddOn5 = 0x400L,
        PDF417 = 0x800L,
        Datamatrix = 0x200000L,
        QRCode = 0x40000000
    }

    /// <summary>
    /// Direction bits stored in barcodeDirection; SetScanDirection matches single bits or the
    /// opposite pairs built from them.
    /// </summary>
    [Flags]
    enum BarcodeDirection : byte
    {
        LeftToRight = 0x01,
        TopToBottom = 0x02,
        Diagonal = 0x04,
        BottomToTop = 0x08,
        RightToLeft = 0x10
    }

    #endregion


    /// <summary>
    /// QFBarcode10  - a new Quickfields process developed in C# using new tool kits
    /// and the .NET framework.
    /// </summary>
    [Guid("6FEC2B1F-9E2A-4B39-A08E-49C13DA4E875")]
    [ProgId("QFBarcode10.BPProcessEx.1")]
    [ClassInterface(ClassInterfaceType.None)]
    [ComVisible(true)]
    public partial class QFBarcode10 : Obnevio.BatchProcessor.ComponentModel.BPProcess, IBPProcessEx
    {
        /// <summary>
        /// Starting settings: left-to-right scanning, which SetScanDirection maps to the horizontal
        /// pair, a minimum length of 4, no symbology mask, no checksum and Code39 decoding on.
        /// </summary>
        public QFBarcode10()
                : base(true)
        {
            this.barcodeDirection = 0x01;
            this.barcodeMinLength = 4;
            this.barcodeType = 0;
            this.useChecksum = false;
            this.decode = true;
        }

        public override void LoadProperties(IBPXMLMarkup pXMLMarkup)
        {
            try
            {
                // The same markup object is used both as a forward reader here and, later, as the
                // argument to the zone manager, so the manager picks up at whatever position this
                // method has reached.
                var reader = (IBPXmlReader)pXMLMarkup;

                //Read the process props
                //ProcessName is currently the first child.  Need to read the value attribute then call read
                Name = reader.GetAttribute("Name");
                // Moves past the name element so that the next attribute read comes from the range
                // element.
                reader.Read();

                //Range is currently second child
                PageRange.Range = reader.GetAttribute("Range");

                pXMLMarkup.GetCurrentElementName();
                reader.Read(); // Advance to the first property element
                // Two reads move from the range element onto the first property element; if the
                // first element reached is not named Property, the loop does not run.
                reader.Read();

                // Each property element holds an inner value; unknown names still go through the
                // closing read below, so they are skipped and do not stop the loop.
                while (reader.Name == "Property")
                {
                    string propertyName = reader.GetAttribute("Name");
                    reader.Read(); // Advance past the opening tag

                    switch (propertyName)
                    {
                        case "BarcodeType":
                            string barcodeTypeString = reader.ReadElementContentAsString();
                            // Parsing uses the invariant culture, so the mask must be a plain
                            // decimal integer; a non-numeric value throws and becomes the
                            // COMException below.
                            barcodeType = (BarcodeTypes)long.Parse(barcodeTypeString, System.Globalization.CultureInfo.InvariantCulture);
                            break;
                        case "UseCheckSum":
                            string useChecksumString = reader.ReadElementContentAsString().ToLowerInvariant();
                            // The value is lowercased first; bool.Parse accepts only true or false
                            // in any letter case, so a value such as 1 or yes throws.
                            useChecksum = bool.Parse(useChecksumString);
                            break;
                        case "Decode":
                            string decodeString = reader.ReadElementContentAsString().ToLowerInvariant();
                            decode = bool.Parse(decodeString);
                            break;
                        case "Direction":
                            // The long is cast to byte without a range check, so only the low
                            // eight bits are kept; for example 260 becomes 4.
                            barcodeDirection = (byte)reader.ReadElementContentAsLong();
                            break;
                        case "MinLength":
                            barcodeMinLength = (byte)reader.ReadElementContentAsLong();
                            break;
                        default:
                            break;
                    }

                    reader.Read(); // Advance past the closing tag
                }

                // The zone manager must be loaded after the property list, because it reads from
                // the current position of the shared reader.
                reader.Read(); // Advance past the </Properties> tag
                
                // Load the zone manager.
                ZoneManager.LoadProperties(pXMLMarkup);
                reader.Read();
            }
            catch (Exception ex)
            {
                // Any failure while reading is rethrown as a COMException carrying only the
                // original message.
                throw new COMException(ex.Message, -2147221498);
            }
        }

        public override void SaveProperties(IBPXMLMarkup xmlWriter) {}

        protected override bool OnProcess(IBPContext context)
        {
            // A context without a page yields no tokens and still reports success.
            if (context.Page == null)
                return true;

            IBPTokenManager tokenManager = context.Page.GetTokenManager();
            Dictionary<string, List<object>> values = new Dictionary<string, List<object>>();
            try
            {
                 
                // A new reader is set up on every call, built from the current field values, so
                // property changes take effect from the next page onward.
                BarcodeReader barcodeReader = new BarcodeReader();
                barcodeReader.LicenseKey = "YOUR_SOFTEK_LICENSE_KEY";
                SetBarcodeType(barcodeReader);
                SetScanDirection(barcodeReader);
                barcodeReader.MinLength = barcodeMinLength;
                // MultipleRead lets one scan return several barcodes, which the loop below handles
                // by index.
                barcodeReader.MultipleRead = true;

                //Depending on the image type and whether we have the appropriate filter, the process may fail.  To avoid this
                //situation, we are generating temporary tif images.
                string imageFileName = context.Page.Image.Filename;
                bool deleteTempFile = false;

                // If the image has no IMAGETYPE entry or it cannot be cast, the type stays 0 and
                // the file is scanned under its original name.
                int imageType = 0;
                try
                {
                    imageType = (int)context.Page.Image["IMAGETYPE"];
                }
                catch { } //do nothing

                if (imageType > 0)
                {
                    switch ((BPImageOutputEnum)imageType)
                    {
                        case BPImageOutputEnum.bpImageOutputTIFF:
                        case BPImageOutputEnum.bpImageOutputTIFF_G4:
                        case BPImageOutputEnum.bpImageOutputTIFF_JPEG:
                        case BPImageOutputEnum.bpImageOutputTIFF_LZW:
                            if (!imageFileName.EndsWith("tif", StringComparison.InvariantCultureIgnoreCase) &&
                                !imageFileName.EndsWith("tiff", StringComparison.InvariantCultureIgnoreCase))
                            {
                                deleteTempFile = true;
                                // The copy keeps the full original name and adds the extension, so
                                // scan.dat becomes scan.dat.tif; File.Copy throws if that name
                                // already exists, and the outer catch then turns this into a
                                // COMException.
                                imageFileName = MakeTempFile(imageFileName, ".tif");
                            }
                            break;

                        case BPImageOutputEnum.bpImageOutputJPG:
                            if (!imageFileName.EndsWith("jpg", StringComparison.InvariantCultureIgnoreCase) &&
                                !imageFileName.EndsWith("jpeg", StringComparison.InvariantCultureIgnoreCase))
                            {
                                deleteTempFile = true;
                                imageFileName = MakeTempFile(imageFileName, ".jpg");
                            }
                            break;

                        case BPImageOutputEnum.bpImageOutputPNG:
                            string tiffFileName = ConvertPngToTiff(imageFileName);
                            // ConvertPngToTiff returns the input name when conversion fails, so a
                            // temporary file is deleted only when a new name came back.
                            deleteTempFile = tiffFileName != imageFileName;
                            imageFileName = tiffFileName;
                            break;

                        default:
                            break;
                    }
                }

                try
                {
                // Results from the reader are addressed by index from 1 to this count, which is
                // why the loop starts at 1.
                int barcodesFound = barcodeReader.ScanBarCode(imageFileName);

                var zones = GetZoneRects(context.Page.Image);
                // Without zones every barcode is kept under the process name; with zones, a
                // barcode outside all of them is dropped.
                bool shouldCheckBarcodeZones = zones.Length > 0;
                for (int i = 1; i <= barcodesFound; i++)
                {
                    // In zone mode the name starts empty, and CheckRect sets it from the matching
                    // zone.
                    string barcodeName = shouldCheckBarcodeZones? string.Empty : Name;
                    if (!shouldCheckBarcodeZones || CheckRect(barcodeReader.GetBarStringRect(i), zones, out barcodeName))
                    {
                        // An empty zone name or process name falls back to a name made from the
                        // index; for example, the third barcode gets DefaultBarcodeName followed
                        // by 3.
                        if (string.IsNullOrEmpty(barcodeName))
                            barcodeName = $"{DefaultBarcodeName}{i}";

                        // Barcodes that resolve to the same name are collected into one list, so
                        // two barcodes in one zone end up in one array token.
                        if(values.ContainsKey(barcodeName))
                        {
                            values[barcodeName].Add(barcodeReader.GetBarString(i));
                        }
                        else
                        {
                            values[barcodeName] = new List<object>();
                            values[barcodeName].Add(barcodeReader.GetBarString(i));
                        }

                        ReportBarcodeValue(context.Page, barcodeName, barcodeReader.GetBarString(i), barcodeReader.GetBarStringType(i));
                    }
                }

                }
                finally
                {
                    // delete temp image file
                    if (deleteTempFile)
                    {
                        // This runs in the finally block, so the temporary copy is removed even
                        // when scanning or zone lookup throws.
                        File.Delete(imageFileName);
                    }
                }
            }
            catch (Exception ex)
            {
                throw new COMException(ex.Message, -2147221507);
            }

            //a bit much, but lets wrap it up here
            if (values.Count > 0)
            {
                // Tokens are created only after scanning and cleanup have finished without error,
                // so a failed scan adds no partial tokens.
                foreach (KeyValuePair<string, List<object>> pair in values)
                {
                    IBPToken token = CreateToken(pair.Key);
                    if (pair.Value.Count == 1)
                    {
                        // A single value becomes a plain string token.
                        token.TokenType = (int)BPTokenType.bpTokenTypeProcess;
                        token.TokenValueEx = pair.Value[0] as string;
                    }
                    else
                    {
                        // Several values add the array flag and store the whole list as an object
                        // array.
                        token.TokenType = (int)(BPTokenType.bpTokenTypeProcess | BPTokenType.bpTokenTypeArray);
                        token.TokenValueEx = pair.Value.ToArray();
                    }
                    tokenManager.AddToken(token);
                }
            }
            else
            {
                // When nothing was found, one empty string token is still added under the process
                // name, so later steps can test for an empty value.
                AddToken(tokenManager, Name, string.Empty, BPTokenDataType.bpTokenDataTypeString, BPTokenType.bpTokenTypeProcess);
                ReportBarcodeValue(context.Page, Name, string.Empty);
            }
            return true;
        }

        protected override object GetCustomProperty(string propertyName)
        {
            // The name is uppercased with the invariant culture before it is matched against the
            // property constants; an unmatched name throws a COMException.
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
                    barcodeType = (BarcodeTypes)Convert.ToInt64(propertyValue);
                    break;
                case Prop_Decode:
                    decode = Convert.ToBoolean(propertyValue);
                    break;
                case Prop_Direction:
                    // Convert.ToByte throws on values above 255, unlike LoadProperties, which
                    // truncates; the same stored setting can therefore fail here but not when
                    // loaded from XML.
                    barcodeDirection = Convert.ToByte(propertyValue);
                    break;
                case Prop_MinLength:
                    barcodeMinLength = Convert.ToByte(propertyValue);
                    break;
                case Prop_UseChecksum:
                    useChecksum = Convert.ToBoolean(propertyValue);
                    break;
                default:
                    throw new COMException("Invalid property: " + propertyName);
            }
        }

        #region Private
        /// <summary>
        /// Copies the file rather than renaming it, so the source stays in place and the caller
        /// owns deletion of the copy.
        /// </summary>
        private string MakeTempFile(string imageFileName, string extension)
        {
            string filename = imageFileName + extension;
            File.Copy(imageFileName, filename);
            return filename;
        }

        private void SetBarcodeType(BarcodeReader barcodeReader)
        {
            barcodeReader.ReadCodabar = barcodeType.HasFlag(BarcodeTypes.Codabar);
            barcodeReader.ReadCode128 = barcodeType.HasFlag(BarcodeTypes.Code128);
            // Each symbology flag is tested on its own, so any mix of types can be enabled
            // together.
            barcodeReader.ReadCode25 = barcodeType.HasFlag(BarcodeTypes.I2Of5);
            // Non-interleaved 2 of 5, Databar, numeric and patch code reading are enabled only
            // when the mask equals All exactly, never through partial masks.
            barcodeReader.ReadCode25ni = barcodeType == BarcodeTypes.All;
            barcodeReader.ReadCode39 = barcodeType.HasFlag(BarcodeTypes.Code39);
            barcodeReader.ReadCode93 = barcodeType.HasFlag(BarcodeTypes.Code93);
            barcodeReader.ReadDatabar = barcodeType == BarcodeTypes.All;
            barcodeReader.ReadDataMatrix = barcodeType.HasFlag(BarcodeTypes.Datamatrix);
            barcodeReader.ReadEAN13 = barcodeType.HasFlag(BarcodeTypes.EAN13);
            barcodeReader.ReadEAN8 =  barcodeType.HasFlag(BarcodeTypes.EAN8);
            // One PDF417 bit turns on both the PDF417 and MicroPDF417 readers.
            barcodeReader.ReadMicroPDF417 = barcodeType.HasFlag(BarcodeTypes.PDF417);
            barcodeReader.ReadNumeric = barcodeType == BarcodeTypes.All;
            barcodeReader.ReadPatchCodes = barcodeType == BarcodeTypes.All;
            barcodeReader.ReadPDF417 = barcodeType.HasFlag(BarcodeTypes.PDF417);
            barcodeReader.ReadQRCode = barcodeType.HasFlag(BarcodeTypes.QRCode);
            barcodeReader.ReadUPCA = barcodeType.HasFlag(BarcodeTypes.UPCA);
            barcodeReader.ReadUPCE = barcodeType.HasFlag(BarcodeTypes.UPCE);
            // Checksum checking applies only to symbologies that are actually selected, so
            // useChecksum alone changes nothing.
            barcodeReader.Code25Checksum = barcodeType.HasFlag(BarcodeTypes.I2Of5) && useChecksum;
            barcodeReader.Code39Checksum = barcodeType.HasFlag(BarcodeTypes.Code39) && useChecksum;
            // Extended Code39 decoding follows the decode setting, again only when Code39 is
            // selected.
            barcodeReader.ExtendedCode39 = barcodeType.HasFlag(BarcodeTypes.Code39) && decode;
            if (barcodeReader.ReadCodabar)
            {
                barcodeReader.ShowCodabarStartStop = 0;
            }
        }

        private void SetScanDirection(BarcodeReader barcodeReader)
        {
            int direction = barcodeDirection;
            int scanDirection = 0;
            // Only an exact match counts: 0x11 is LeftToRight plus RightToLeft and 0xA is
            // TopToBottom plus BottomToTop, while mixed values such as 0x03, Diagonal (0x04) or 0
            // fall to default.
            switch (direction)
            {
                case (int)BarcodeDirection.LeftToRight:
                case (int)BarcodeDirection.RightToLeft:
                case 0x11:
                    scanDirection |= 5; // left to right and right to left
                    break;

                case (int)BarcodeDirection.TopToBottom:
                case (int)BarcodeDirection.BottomToTop:
                case 0xA:
                    scanDirection |= 10; // top to bottom and bottom to top
                    break;

                default:
                    break;
            }

            // Any direction value without a case, including 0, ends up as full scanning instead of
            // no scanning.
            if(scanDirection == 0)
            {
                scanDirection = 15; // all directions
            }

            barcodeReader.ScanDirection = scanDirection;
        }

        /// <summary>
        /// Builds the pixel rectangles that barcode positions are tested against, in zone-manager
        /// order; this order decides which zone wins when zones overlap.
        /// </summary>
        private ZoneInfo[] GetZoneRects(IBPImageFile image)
        {
            List<ZoneInfo> zones = new List<ZoneInfo>();

            bool loaded = false;
            int imgWidth = 0; // in pixels
            int imgHeight = 0;
            int xDpi = 0, yDpi = 0;

            for (int i = 0; i < ZoneManager.GetZoneCount(); i++)
            {
                IBPZoneEx zone;
                // zones not in pixels need to be converted to pixels
                if ((zone = ZoneManager.GetZone(i)).Units != ZoneExUnitEnum.bpZoneExUnitPixels)
                {
                    if (!loaded)
                    {
                        try
                        {
                            // Loads the image from disk into memory. If the image is already in memory, then no action is taken.
                            if(!image.IsLoaded())
                                image.LoadImageIntoMemory();

                            // If the image cannot be loaded or these entries are missing, the
                            // values stay 0 and the converted zones are built from zeros.
                            imgWidth = (int)image["WIDTH"];
                            imgHeight = (int)image["HEIGHT"];
                            xDpi = (int)image["XDPI"];
                            yDpi = (int)image["YDPI"];
                        }
                        catch{} //oh well
                        finally
                        {
                             // MUST release memory when done!
                            image.UnloadImage(false);
                        }
                    }

                    // get a copy of the zone
                    zone = ZoneManager.GetZoneCopy(i);

                    // convert the zone's units to pixels
                    if (zone.Units == ZoneExUnitEnum.bpZoneExUnitPercent)
                    {
                        // Percent zones scale by the pixel dimensions, while the other units are
                        // converted with the DPI values below.
                        zone.Convert(ZoneExUnitEnum.bpZoneExUnitPixels, imgWidth, imgHeight);
                    }
                    else
                    {
                        zone.Convert(ZoneExUnitEnum.bpZoneExUnitPixels, xDpi, yDpi);
                    }
                }
                // Zones that come back null are skipped, so the result can be shorter than the
                // zone count.
                if(zone != null)
                    zones.Add(new ZoneInfo(zone.Name, new Rectangle(zone.Left, zone.Top, zone.Width, zone.Height)));
            }
            return zones.ToArray();
        }

        /// <summary>
        /// Returns the first zone in array order that wholly contains the barcode; partial overlaps
        /// do not match.
        /// </summary>
        private bool CheckRect(Rectangle barcodeRect, ZoneInfo[] zones, out string barcodeName)
        {
            for (int i = 0; i < zones.Length; i++)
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
        /// Edges count as inside; for example, zone (10,10,100,50) contains barcode (10,20,100,40)
        /// because its right edge 110 and bottom edge 60 equal the zone's edges.
        /// </summary>
        private bool Contains(Rectangle zone, Rectangle barcodeRect)
        {
            if (barcodeRect.Top >= zone.Top &&
                barcodeRect.Bottom <= zone.Top + zone.Height &&
                barcodeRect.Left >= zone.Left &&
                barcodeRect.Right <= zone.Left + zone.Width)
                return true;
            return false;
        }

        private void ReportBarcodeValue(IBPPageEx page, string name, string value, string barcodeType = null)
        {
            string output;
            // The type-aware format is used for scanned barcodes, and the shorter one when no type
            // is passed, as for the empty result.
            if (string.IsNullOrEmpty(barcodeType))
                output = string.Format(testInfoFormat, name, value);
            else
                output = string.Format(barcodeTestFormat, name, barcodeType, value);

            PrintInformationMessage(output, page);
        }

        /// <summary>
        /// Returns the name of a new TIFF file, or the original name if anything fails, so callers
        /// can compare names to know whether a file was created.
        /// </summary>
        private string ConvertPngToTiff(string imageFileName)
        {
            try
            {
                // The copy reserves the .tif name, and Save then overwrites it with real TIFF
                // content encoded from the PNG.
                string filename = MakeTempFile(imageFileName, ".tif");
                // Save the bitmap as a TIFF file with LZW compression.
                System.Drawing.Imaging.EncoderParameters eps = new System.Drawing.Imaging.EncoderParameters(1);
                long k = 2L;
                System.Drawing.Imaging.EncoderParameter ep = new System.Drawing.Imaging.EncoderParameter(System.Drawing.Imaging.Encoder.Compression, k);
                eps.Param[0] = ep;

                using (var img = System.Drawing.Image.FromFile(imageFileName))
                {
                    img.Save(filename, GetEncoder(System.Drawing.Imaging.ImageFormat.Tiff), eps);
                }
                return filename;
            }
            catch{ }
            return imageFileName;
        }

        /// <summary>
        /// The first codec found is cached in lzwEncoder and returned on later calls whatever
        /// format is passed; the only caller asks for TIFF.
        /// </summary>
        private System.Drawing.Imaging.ImageCodecInfo GetEncoder(System.Drawing.Imaging.ImageFormat format)
        {
            if(lzwEncoder == null)
            {
                foreach (System.Drawing.Imaging.ImageCodecInfo codec in System.Drawing.Imaging.ImageCodecInfo.GetImageDecoders())
                {
                    if(codec.FormatID == format.Guid)
                    {
                        lzwEncoder = codec;
                        return codec;
                    }
                }
                return null;
            }
            return lzwEncoder;
        }

        #endregion Private

        internal partial class ZoneInfo
        {
            /// <summary>
            /// Holds a zone's name together with its rectangle in pixels, for the containment
            /// checks in CheckRect.
            /// </summary>
            public ZoneInfo(string name, Rectangle rect)
            {
                Name = name;
                Zone = rect;
            }
        }
    }
}
