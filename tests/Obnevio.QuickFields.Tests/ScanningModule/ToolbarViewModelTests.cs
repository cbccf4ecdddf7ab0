using System.Linq;
using Microsoft.Practices.Prism.PubSubEvents;
using Obnevio.QuickFields.ScanningModule.Services;
using Obnevio.QuickFields.ScanningModule.ViewModels;
using Obnevio.QuickFields.Services;
using Xunit;

namespace Obnevio.QuickFields.Tests.ScanningModule
{
    public class ToolbarViewModelTests
    {
        // SM3: the folder import toolbar picks the engine's filter in its list, adds a filter it does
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
    }
}
