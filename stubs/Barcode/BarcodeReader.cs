// Stands in for the SoftekBarcodeNet barcode SDK (BarcodeReader, as 006 calls it), handing the
// reading on to ZXing.Net. ZXing has no patch codes, non-interleaved 2 of 5, MicroPDF417 or 2 of 5
// checksum; those settings are accepted and read nothing. The licence key is kept, not checked.
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using ZXing;
using ZXing.Common;

namespace SoftekBarcodeNet
{
    public class BarcodeReader : IDisposable
    {
        private List<Result> results = new List<Result>();

        public string LicenseKey { get; set; }

        /// <summary>
        /// Barcodes with fewer characters are passed over.
        /// </summary>
        public int MinLength { get; set; }

        /// <summary>
        /// Whether all barcodes of the image are read, or only the first.
        /// </summary>
        public bool MultipleRead { get; set; }

        public bool ReadCodabar { get; set; }
        public bool ReadCode128 { get; set; }
        public bool ReadCode25 { get; set; }
        public bool ReadCode25ni { get; set; }
        public bool ReadCode39 { get; set; }
        public bool ReadCode93 { get; set; }
        public bool ReadDatabar { get; set; }
        public bool ReadDataMatrix { get; set; }
        public bool ReadEAN13 { get; set; }
        public bool ReadEAN8 { get; set; }
        public bool ReadMicroPDF417 { get; set; }
        public bool ReadNumeric { get; set; }
        public bool ReadPatchCodes { get; set; }
        public bool ReadPDF417 { get; set; }
        public bool ReadQRCode { get; set; }
        public bool ReadUPCA { get; set; }
        public bool ReadUPCE { get; set; }

        public bool Code25Checksum { get; set; }

        /// <summary>
        /// The last Code 39 character is a check digit.
        /// </summary>
        public bool Code39Checksum { get; set; }

        /// <summary>
        /// Code 39 is decoded in its full-ASCII form.
        /// </summary>
        public bool ExtendedCode39 { get; set; }

        /// <summary>
        /// Non-zero keeps Codabar start and stop characters in the text.
        /// </summary>
        public int ShowCodabarStartStop { get; set; }

        /// <summary>
        /// Directions searched: 1 left to right, 2 top to bottom, 4 right to left, 8 bottom to top.
        /// </summary>
        public int ScanDirection { get; set; }

        /// <summary>
        /// Reads the image file and returns the number of barcodes found.
        /// </summary>
        public int ScanBarCode(string fileName)
        {
            results = new List<Result>();
            var formats = GetFormats();
            if (formats.Count == 0)
            {
                return 0;
            }

            var reader = new ZXing.BarcodeReader
            {
                AutoRotate = (ScanDirection & 10) != 0,
                Options = new DecodingOptions
                {
                    PossibleFormats = formats,
                    TryHarder = true,
                    AssumeCode39CheckDigit = Code39Checksum,
                    UseCode39ExtendedMode = ExtendedCode39,
                    ReturnCodabarStartEnd = ShowCodabarStartStop != 0
                }
            };

            using (var image = (Bitmap)Image.FromFile(fileName))
            {
                IEnumerable<Result> found = MultipleRead ? reader.DecodeMultiple(image) : new[] { reader.Decode(image) };
                results = (found ?? new Result[0]).Where(r => r != null && r.Text != null && r.Text.Length >= MinLength).ToList();
            }

            return results.Count;
        }

        /// <summary>
        /// The text of the index-th barcode (1-based).
        /// </summary>
        public string GetBarString(int index)
        {
            return results[index - 1].Text;
        }

        public string GetBarStringType(int index)
        {
            return results[index - 1].BarcodeFormat.ToString();
        }

        /// <summary>
        /// The bounds of the index-th barcode (1-based) in pixels.
        /// </summary>
        public Rectangle GetBarStringRect(int index)
        {
            ResultPoint[] points = results[index - 1].ResultPoints;
            if (points == null || points.Length == 0)
            {
                return Rectangle.Empty;
            }

            int left = (int)Math.Floor(points.Min(p => p.X));
            int top = (int)Math.Floor(points.Min(p => p.Y));
            int right = (int)Math.Ceiling(points.Max(p => p.X));
            int bottom = (int)Math.Ceiling(points.Max(p => p.Y));
            return Rectangle.FromLTRB(left, top, right, bottom);
        }

        private List<BarcodeFormat> GetFormats()
        {
            var formats = new List<BarcodeFormat>();
            Add(formats, ReadCodabar, BarcodeFormat.CODABAR);
            Add(formats, ReadCode128, BarcodeFormat.CODE_128);
            Add(formats, ReadCode25, BarcodeFormat.ITF);
            Add(formats, ReadCode39, BarcodeFormat.CODE_39);
            Add(formats, ReadCode93, BarcodeFormat.CODE_93);
            Add(formats, ReadDatabar, BarcodeFormat.RSS_14);
            Add(formats, ReadDatabar, BarcodeFormat.RSS_EXPANDED);
            Add(formats, ReadDataMatrix, BarcodeFormat.DATA_MATRIX);
            Add(formats, ReadEAN13, BarcodeFormat.EAN_13);
            Add(formats, ReadEAN8, BarcodeFormat.EAN_8);
            Add(formats, ReadPDF417, BarcodeFormat.PDF_417);
            Add(formats, ReadQRCode, BarcodeFormat.QR_CODE);
            Add(formats, ReadUPCA, BarcodeFormat.UPC_A);
            Add(formats, ReadUPCE, BarcodeFormat.UPC_E);
            return formats;
        }

        private static void Add(List<BarcodeFormat> formats, bool read, BarcodeFormat format)
        {
            if (read)
            {
                formats.Add(format);
            }
        }

        public void Dispose()
        {
            results = new List<Result>();
        }
    }
}
