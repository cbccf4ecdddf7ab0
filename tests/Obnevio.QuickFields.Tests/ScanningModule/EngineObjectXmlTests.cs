/*
 * Checks that the universal capture engine turns XML handed to ObjectCreated into Page and
 * Document items raised through its NewPage and NewDocument events. A BatchManager rooted in a new
 * folder supplies the current batch id the items carry. Both handlers append to one list, so each
 * assert picks its item by the order of the three ObjectCreated calls.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Obnevio.QuickFields.Models;
using Obnevio.QuickFields.ScanningModule;
using Obnevio.QuickFields.Services;
using Microsoft.Practices.Prism.PubSubEvents;
using Xunit;

namespace Obnevio.QuickFields.Tests.ScanningModule
{
    public class EngineObjectXmlTests
    {
        // Pages and documents the engine reports as XML (ObjectCreated) become batch items of
        // the current batch, with their files, tokens (single and multi-valued) and geo data.
        [Fact]
        public void ObjectXmlBecomesPagesAndDocuments()
        {
            var batches = new BatchManager(new EventAggregator()) { RootDirectory = ScanningServiceTests.NewFolder() };
            // Null stands where the other tests pass a post-processing service; only ObjectCreated
            // is exercised here.
            var engine = ScanEngine.CreateEngine(ScannerType.UniversalCapture, batches, null);
            var items = new List<BatchItem>();
            // Pages and documents share one list, so items[0] is the page, items[1] the invoice
            // and items[2] the bare document.
            engine.NewPage += (s, p) => items.Add(p);
            engine.NewDocument += (s, d) => items.Add(d);
            // GEODATA names this file; the asserts expect its content to be the single byte 1 and
            // the file to be gone once the document is built.
            string geoFile = Path.Combine(ScanningServiceTests.NewFolder("geo.bin"), "geo.bin");

            // The empty Token is expected as an empty string, and the Token with Size and Data
            // children as a string array of those values.
            engine.ObjectCreated("<Page><ImageFile>p1.tif</ImageFile><TextFile>p1.txt</TextFile><LocationFile /><AnnotationFile /><TokenManager>"
                + "<Token Name=\"Batch\">B1</Token><Token Name=\"Empty\" /><Token Name=\"List\" Size=\"2\"><Data>x</Data><Data>y</Data></Token>"
                + "</TokenManager></Page>");
            // The name's outer spaces are expected trimmed, GEODATA and GEOTEXT become the
            // _GeoData_ and _GeoText_ tokens, and the nested pages stay inside the document:
            // items[2] is the next document, so they raise no NewPage of their own.
            engine.ObjectCreated("<Document Name=\" Invoice 7 \"><ElectronicFile>inv7.pdf</ElectronicFile><PropertyBag>"
                + "<Property Name=\"GEODATA\"><Data>" + geoFile + "</Data></Property><Property Name=\"GEOTEXT\"><Data>Berlin</Data></Property>"
                + "</PropertyBag><TokenManager><Token Name=\"Class\">Invoice</Token></TokenManager>"
                + "<Pages><Page><ImageFile>d1.tif</ImageFile></Page><Page><ImageFile>d2.tif</ImageFile></Page></Pages></Document>");
            // Without a property bag the document still comes (the parser used to loop forever).
            engine.ObjectCreated("<Document Name=\"Bare\"><ElectronicFile>bare.pdf</ElectronicFile></Document>");

            var page = Assert.IsType<Page>(items[0]);
            Assert.Equal(new[] { "p1.tif", "p1.txt" }, new[] { page.ImageFile, page.TextFile });
            Assert.Equal(batches.CurrentBatchID, page.BatchID);
            Assert.Equal("B1", page.Tokens["Batch"]);
            Assert.Equal(string.Empty, page.Tokens["Empty"]);
            Assert.Equal(new[] { "x", "y" }, (string[])page.Tokens["List"]);

            var document = Assert.IsType<Document>(items[1]);
            Assert.Equal("Invoice 7", document.Name);
            Assert.Equal("inv7.pdf", document.ElectronicDocumentFile);
            // The geo data token holds the file's bytes, read before the file is deleted.
            Assert.Equal(new byte[] { 1 }, (byte[])document.Tokens["_GeoData_"]);
            Assert.False(File.Exists(geoFile));
            Assert.Equal("Berlin", document.Tokens["_GeoText_"]);
            Assert.Equal("Invoice", document.Tokens["Class"]);
            Assert.Equal(new[] { "d1.tif", "d2.tif" }, document.Pages.Select(p => p.ImageFile));

            Assert.Equal("Bare", Assert.IsType<Document>(items[2]).Name);
        }
    }
}
