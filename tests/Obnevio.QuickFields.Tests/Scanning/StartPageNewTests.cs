using System;
using System.IO;
using System.Linq;
using Microsoft.Practices.Prism.Regions;
using Obnevio.QuickFields.Scanning.ViewModels;
using Obnevio.QuickFields.Services;
using Xunit;

namespace Obnevio.QuickFields.Tests.Scanning
{
    /// <summary>
    /// The start page's New: a temporary workspace whose engine follows the chosen capture
    /// source, by the page names the start page module registers.
    /// </summary>
    public class StartPageNewTests
    {
        [Fact]
        public void TheCaptureSourceSetsTheTemporaryWorkspacesEngine()
        {
            var directories = new DirectoryService { WorkspacesDirectory = Path.Combine(Path.GetTempPath(), "qf-scanning-" + Guid.NewGuid().ToString("N")) };
            var viewModel = new StartPageNewViewModel(new RegionManager(), null, new WorkspaceService(directories), null, null);
            Assert.True(viewModel.Workspace.IsTemporary);
            Assert.Equal(new[] { "UniversalCapture", "LFCaptureEngine", "Scanner" }, viewModel.Options.Select(o => o.Navigation));

            // The first activation chooses the first source.
            viewModel.IsActive = true;
            Assert.Equal(ScannerType.UniversalCapture, viewModel.Workspace.Engine.Type);
            viewModel.SelectedOption = viewModel.Options[1];
            Assert.Equal(ScannerType.Obnevio_Capture, viewModel.Workspace.Engine.Type);
            viewModel.SelectedOption = viewModel.Options[2];
            Assert.Equal(ScannerType.ObnevioScanConnect, viewModel.Workspace.Engine.Type);
        }
    }
}
