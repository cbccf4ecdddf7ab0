/*
 * Drives the scanning service over temporary folders and checks what comes out of it. Engine
 * builds a folder import configuration and NewFolder fills a fresh temp folder. The tests load
 * that configuration into a ScanningService wired to a ProcessingClient's event aggregator and
 * batch manager, so a full scan flows into processing and comes back as created documents. Other
 * tests cover a single-page scan that returns its page instead of publishing it, a type with no
 * engine, and a property set through the service that the workspace save writes. Both helpers are
 * internal static so other test classes can reuse them.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Microsoft.Practices.Prism.PubSubEvents;
using Obnevio.QuickFields.Configuration;
using Obnevio.QuickFields.Events;
using Obnevio.QuickFields.Models;
using Obnevio.QuickFields.ScanningModule.Services;
using Obnevio.QuickFields.Services;
using Obnevio.QuickFields.Tests.Processing;
using Xunit;

namespace Obnevio.QuickFields.Tests.ScanningModule
{
    public class ScanningServiceTests
    {
        // The folder import engine scans a folder through the scanning service; the pages reach
        // 013's processing service, which makes documents of them; the engine deletes what it took.
        [Fact]
        public void ScanningAFolderReachesProcessingAndYieldsDocuments()
        {
            var client = new ProcessingClient(ProcessingClient.Class("TestInvoice"));
            // Three files match the "*.tif" filter given below and notes.txt does not, so
            // notes.txt is the control file that survives the import.
            string folder = NewFolder("p1.tif", "p2.tif", "p3.tif", "notes.txt");
            var scanning = new ScanningService(client.Events, client.Batches, null);
            var changes = new List<bool>();
            // Each raise is recorded under the lock, so the sequence checked below is read whole
            // whichever thread raised it.
            scanning.IsScanningChanged += (s, scanning1) => { lock (changes) changes.Add(scanning1); };
            // The last argument turns DELETEFILES on, which is why only notes.txt is left at the
            // end.
            scanning.LoadConfiguration(Engine(folder, "*.tif", true));

            client.Processing.Start();
            scanning.StartScanning();
            // StartScanning returns while the import is still running, so the flag is already true
            // before completion is awaited.
            Assert.True(scanning.IsScanning);
            client.WaitForCompletion();

            Assert.False(scanning.IsScanning);
            // There is exactly one change to true and one back to false, so the flag changes once
            // per scan and not once per page.
            Assert.Equal(new[] { true, false }, changes);
            // Pages may be split over several documents, so they are flattened and sorted by image
            // file to fix their order.
            Page[] pages = client.Created.SelectMany(d => d.Pages).OrderBy(p => p.ImageFile).ToArray();
            // The imported image name keeps the source name after five leading characters: a name
            // made of a five-character prefix followed by p1.tif yields p1.tif here.
            Assert.Equal(new[] { "p1.tif", "p2.tif", "p3.tif" }, pages.Select(p => Path.GetFileName(p.ImageFile).Substring(5)));
            Assert.All(pages, p => Assert.Equal(client.Batches.CurrentBatchID, p.BatchID));
            // After sorting, pages[0] is the page from p1.tif, and its "Source File" token holds
            // the full source path rather than just the name.
            Assert.Equal(Path.Combine(folder, "p1.tif"), pages[0].Tokens["Source File"]);
            Assert.Equal(new[] { "notes.txt" }, Directory.GetFiles(folder).Select(Path.GetFileName));
        }

        // A single page is scanned for a batch and handed back, not published; the engine's
        // properties are read and written through the service.
        [Fact]
        public void SinglePageIsReturnedWithoutBeingPublished()
        {
            var client = new ProcessingClient(ProcessingClient.Class("TestInvoice"));
            string folder = NewFolder("a.png", "b.png");
            var scanning = new ScanningService(client.Events, client.Batches, null);
            var published = new List<Page>();
            // Passing true keeps a strong reference to the lambda, so an empty list below means
            // nothing was published and not that the subscription was collected.
            client.Events.GetEvent<PageScannedEvent>().Subscribe(p => published.Add(p), true);
            // DELETEFILES is off here, so both images remain for the count at the end.
            scanning.LoadConfiguration(Engine(folder, "*.png", false));
            scanning.SetScannerProperty("PRESORT", true);

            // Blocking on Result waits for the single-page scan to finish on the test thread.
            Page page = scanning.ScanSinglePageAsync("batch-7").Result;

            Assert.Equal("batch-7", page.BatchID);
            // Only the first matching file, a.png, is scanned, and b.png is left untouched.
            Assert.EndsWith("a.png", page.ImageFile);
            Assert.Empty(published);
            // A single-page scan does not put the service into its scanning state.
            Assert.False(scanning.IsScanning);
            Assert.Equal(true, scanning.GetScannerProperty("PRESORT"));
            Assert.Equal(ScannerType.UniversalCapture, scanning.GetCurrentScannerType());
            // An engine of another type is made for reading its properties (the start page's scanner list).
            Assert.Equal(new[] { "Letter", "Legal", "A4" }, ScanningEnumConverter.GetPaperSizes(scanning.GetPhysicalScannerProperty(ScannerType.TWAIN, "PAPERSIZESSTRINGS")));
            // The folder import engine has no such property, so the lookup answers null instead of
            // throwing.
            Assert.Null(scanning.GetPhysicalScannerProperty(ScannerType.UniversalCapture, "PAPERSIZESSTRINGS"));
            Assert.Equal(2, Directory.GetFiles(folder).Length);
        }

        // A type without an engine (the "choose an engine" placeholder) loads none: scanning does
        // not start and no engine property is there.
        [Fact]
        public void ATypeWithoutAnEngineLoadsNone()
        {
            var client = new ProcessingClient(ProcessingClient.Class("TestInvoice"));
            var scanning = new ScanningService(client.Events, client.Batches, null);
            scanning.LoadConfiguration(new ScanEngineConfiguration { Type = ScannerType.Custom });

            // With no engine loaded, StartScanning neither throws nor raises the scanning state.
            scanning.StartScanning();

            Assert.False(scanning.IsScanning);
            Assert.Null(scanning.GetScannerProperty("SEARCHDIRECTORY"));
        }

        // A property set through the service is in the open workspace's engine configuration,
        // so the workspace save writes it.
        [Fact]
        public void APropertySetThroughTheServiceIsSavedWithTheWorkspace()
        {
            var events = new EventAggregator();
            var workspace = new WorkspaceConfiguration { Engine = Engine(NewFolder(), "*.tif", false) };
            workspace.Configuration = new ConfigurationItem("Scans", string.Empty, workspace.ID, ConfigurationType.Workspace, string.Empty, DateTime.UtcNow);
            var scanning = new ScanningService(events, new BatchManager(events) { RootDirectory = NewFolder() }, null);
            // The service is given the workspace's own Engine object, so the property set below
            // changes the configuration that is then saved.
            scanning.LoadConfiguration(workspace.Engine);

            scanning.SetScannerProperty("PAGEFILTER", "*.pdf");
            // A fresh workspaces directory means the load below can only see this save.
            var workspaces = new WorkspaceService(new DirectoryService { WorkspacesDirectory = NewFolder() });
            workspaces.SaveWorkspaceConfiguration(workspace);

            // Loading by ID reads the saved workspace back, so the value checked is the one that
            // was written and not the in-memory object.
            Assert.Equal("*.pdf", workspaces.CreateWorkspaceConfigurationFromID(workspace.ID).Engine.Properties["PAGEFILTER"]);
        }

        /// <summary>
        /// Builds a folder import configuration from the folder to search, the file pattern and
        /// whether imported files are deleted. The pattern is stored as one string, so a list such
        /// as "*.tif;*.tiff" stays whole.
        /// </summary>
        internal static ScanEngineConfiguration Engine(string folder, string filter, bool deleteFiles)
        {
            var engine = new ScanEngineConfiguration { Type = ScannerType.UniversalCapture };
            engine.Properties["SEARCHDIRECTORY"] = folder;
            engine.Properties["PAGEFILTER"] = filter;
            engine.Properties["DELETEFILES"] = deleteFiles;
            return engine;
        }

        internal static string NewFolder(params string[] files)
        {
            // A GUID in "N" format (32 hex digits, no hyphens) makes each call's folder unique
            // under a shared parent, so tests never see each other's files.
            string folder = Path.Combine(Path.GetTempPath(), "qf-scanning-tests", Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(folder);
            foreach (string file in files)
            {
                // Each file holds a single byte, because the tests here depend only on file names
                // and the filter, not on content.
                File.WriteAllBytes(Path.Combine(folder, file), new byte[] { 1 });
            }
            return folder;
        }
    }
}
