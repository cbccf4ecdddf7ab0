using System.Linq;
using Microsoft.Practices.Prism.PubSubEvents;
using Obnevio.QuickFields.Configuration;
using Obnevio.QuickFields.Interfaces;
using Obnevio.QuickFields.ScanningModule.Services;
using Obnevio.QuickFields.ScanningModule.ViewModels;
using Obnevio.QuickFields.Services;
using Obnevio.QuickFields.Tests.Processing;
using Unity;
using Xunit;

namespace Obnevio.QuickFields.Tests.ScanningModule
{
    public class ToolbarViewModelTests
    {
        // The folder import toolbar picks the engine's filter in its list, adds a filter it does
        // not know as the one custom entry, and writes the folder and the chosen filter to the engine.
        [Fact]
        public void FolderImportToolbarFollowsTheEngineFilter()
        {
            var events = new EventAggregator();
            var scanning = new ScanningService(events, new BatchManager(events) { RootDirectory = ScanningServiceTests.NewFolder() }, null);
            scanning.LoadConfiguration(ScanningServiceTests.Engine(ScanningServiceTests.NewFolder(), "*.tif;*.tiff", false));

            var toolbar = new UniversalCaptureViewModel(scanning, null);

            Assert.Equal(5, toolbar.Filters.Count);
            Assert.Equal("*.tif;*.tiff", toolbar.Filters.Last().Extensions);
            Assert.Equal(4, toolbar.SelectedFilterIndex);
            toolbar.SelectedFilterIndex = 1;
            Assert.Equal("*.pdf", scanning.GetScannerProperty("PAGEFILTER"));
            toolbar.Directory = "/scans/in";
            Assert.Equal("/scans/in", scanning.GetScannerProperty("SEARCHDIRECTORY"));
        }

        // A scan item chosen on the open configuration (ActivateScanItem sets its items) loads its
        // class, and the next scan is processed with that class alone.
        [Fact]
        public void AChosenScanItemIsTheClassTheNextScanUses()
        {
            DocumentClassConfiguration receipt = ProcessingClient.Class("TestReceipt");
            var client = new ProcessingClient(ProcessingClient.Class("TestInvoice"), receipt);

            client.Container.Resolve<IApplicationManagementService>().GetCurrentApplicationConfiguration().SetProcessConfigurationItems(new[] { receipt.Configuration });
            client.StartScanning();
            client.ScanPages(1, 2);
            client.StopScanning();
            client.WaitForCompletion();

            Assert.Equal(new[] { "TestReceipt:TestReceipt document:[1,2]" }, client.Describe(client.Created));
        }
    }
}
