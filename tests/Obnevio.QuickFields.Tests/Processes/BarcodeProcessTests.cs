/*
 * Turns a designer-style barcode process element into its runtime form through ProcessHost, checks
 * that the runtime picks the barcode component, and runs it on a copy of page.png. The tests check
 * which codes become tokens for each zone, the single token named after the process when no zones
 * are given, and reading and writing settings by name in any case.
 */
using System.Linq;
using System.Runtime.InteropServices;
using System.Xml.Linq;
using Interop.BPINTERFACES10Lib;
using Obnevio.BatchProcessor;
using Xunit;

namespace Obnevio.QuickFields.Tests.Processes
{
    /// <summary>
    /// Tests in the same xUnit collection never run in parallel with one another.
    /// </summary>
    [Collection("Processes")]
    public class BarcodeProcessTests
    {
        // Code 128 | Code 39 | QR code, as the designer stores the BarcodeType flags.
        private const long Types = 0x4 | 0x2 | 0x40000000;

        /// <summary>
        /// The designer's barcode process; page.png (850 x 1100 px) holds Code 128 "INV-1001"
        /// at the top left, Code 39 "ABC123" in the middle and QR "ORDER-42" at the bottom right.
        /// </summary>
        private static XElement DesignerProcess(long types, params XElement[] zones)
        {
            return new XElement("Process", new XAttribute("Type", "Barcode"), new XAttribute("Name", "Codes"), new XAttribute("Enabled", "True"),
                new XElement("BarcodeType", types),
                new XElement("UseChecksum", "false"),
                new XElement("ConvertToAscii", "true"),
                new XElement("BarcodeDirection", "1"),
                new XElement("MinimumLength", new XElement("MinimumLength", "Small")),
                new XElement("Zones", zones));
        }

        private static XElement Zone(string name, int left, int top, int width, int height, string units = "Pixels")
        {
            return new XElement("Zone", new XAttribute("Name", name), new XAttribute("Left", left), new XAttribute("Top", top),
                new XAttribute("Width", width), new XAttribute("Height", height), new XAttribute("Units", units));
        }

        private static BPPage Run(XElement designerProcess)
        {
            XElement runtime = ProcessHost.ToRuntime(designerProcess);
            // Every test that uses Run fails here first if the conversion picks another component.
            Assert.Equal("QFBarcode10.BPProcessEx.1", (string)runtime.Attribute("ProgID"));
            var page = new BPPage(1, ProcessHost.TempCopy("page.png"));
            Assert.True(ProcessHost.Create(runtime).Process(new BPContext(null, page)));
            return page;
        }

        [Fact]
        public void ReadsBarcodesIntoTokensByZone()
        {
            // The "Invoice" zone, in percent, is 50% x 25% of 850 x 1100 px: the top-left 425 x
            // 275 px holding the Code 128. "Order" spans 550..850 by 800..1100, the corner holding
            // the QR code. The Code 39 in the middle lies in neither zone, so only two tokens
            // appear.
            BPPage page = Run(DesignerProcess(Types, Zone("Invoice", 0, 0, 50, 25, "Percent"), Zone("Order", 550, 800, 300, 300)));

            Assert.Equal(2, page.Tokens.GetTokenCount());
            Assert.Equal("INV-1001", page.Tokens.GetToken("Invoice").TokenValueEx);
            Assert.Equal("ORDER-42", page.Tokens.GetToken("Order").TokenValueEx);
            Assert.Equal((int)BPTokenType.bpTokenTypeProcess, page.Tokens.GetToken("Order").TokenType);
            // One message is written per read code, in the form "zone (type): value".
            Assert.Contains(page.Messages.Messages, m => m.Value == "Order (QR_CODE): ORDER-42");
        }

        [Fact]
        public void WithoutZonesAllBarcodesShareTheProcessName()
        {
            IBPToken token = Run(DesignerProcess(Types)).Tokens.GetToken("Codes");
            // The three values come back as one array; sorting makes the assertion independent of
            // the read order.
            Assert.Equal(new[] { "ABC123", "INV-1001", "ORDER-42" }, ((object[])token.TokenValueEx).Cast<string>().OrderBy(s => s));
            Assert.Equal(0x202, token.TokenType);

            // Only the QR code type: outside its zone nothing is found, and an empty token is made.
            BPPage none = Run(DesignerProcess(0x40000000, Zone("Invoice", 0, 0, 425, 275)));
            Assert.Equal(string.Empty, none.Tokens.GetToken("Codes").TokenValueEx);
        }

        [Fact]
        public void GetsAndSetsSettingsByName()
        {
            IBPProcessEx process = ProcessHost.Create(ProcessHost.ToRuntime(DesignerProcess(Types)));
            // The designer's MinimumLength "Small" reads back here as the byte 2.
            Assert.Equal((byte)2, process.GetProperty("MinLength"));
            // Names match in any case, and the int and string values come back as byte and bool,
            // as the reads below show.
            process.SetProperty("minlength", 9);
            process.SetProperty("UseCheckSum", "true");
            Assert.Equal((byte)9, process.GetProperty("MINLENGTH"));
            Assert.Equal(true, process.GetProperty("usechecksum"));
            // An unknown setting name raises a COMException rather than returning null.
            Assert.Throws<COMException>(() => process.GetProperty("Colour"));

            // "INV-1001" and "ORDER-42" have 8 characters, fewer than 9.
            var page = new BPPage(1, ProcessHost.TempCopy("page.png"));
            // "ABC123" has 6 characters, so with a minimum of 9 no code qualifies and the token is
            // the empty string.
            process.Process(new BPContext(null, page));
            Assert.Equal(string.Empty, page.Tokens.GetToken("Codes").TokenValueEx);
        }
    }
}
