using System.Linq;
using System.Windows.Forms;
using Obnevio.QuickFields.ScanningModule.Dialogs.UC;
using Xunit;

namespace Obnevio.QuickFields.Tests.ScanningModule
{
    // WinForms under Mono is not safe to use from two threads at once: the dialog tests run one after another.
    public class FolderImportDialogTests
    {
        // The folder import settings dialog shows the engine's settings on its four pages and
        // gives back what it shows (the engine keeps "remove drive", the dialog "include drive").
        [Fact]
        public void SetupDialogGivesBackTheSettingsItShows()
        {
            string folder = ScanningServiceTests.NewFolder();
            using (var dialog = new UniversalCaptureSetupDialog())
            {
                dialog.SearchPath = folder;
                dialog.SearchSubfolders = true;
                dialog.CurrentFileTypeList = "*.pdf";
                dialog.ContinueUntilTimer = true;
                dialog.ContinueUntilTimeOut = 45;
                dialog.MoveFiles = true;
                dialog.MoveFilesPath = folder + "-done";
                dialog.KeepFilesSeparate = true;
                dialog.IncludeDriveLetters = false;
                dialog.ImportPDFText = true;
                dialog.PDFUseCustomDPI = true;
                dialog.PDFCustomDPI = 200;

                Assert.Equal(folder, dialog.SearchPath);
                Assert.True(dialog.SearchSubfolders);
                Assert.Equal("*.pdf", dialog.CurrentFileTypeList);
                Assert.True(dialog.ContinueUntilTimer);
                Assert.Equal(45, dialog.ContinueUntilTimeOut);
                Assert.True(dialog.MoveFiles);
                Assert.False(dialog.DeleteFiles);
                Assert.Equal(folder + "-done", dialog.MoveFilesPath);
                Assert.True(dialog.KeepFilesSeparate);
                Assert.False(dialog.IncludeDriveLetters);
                Assert.True(dialog.ImportPDFText);
                Assert.Equal(200, dialog.PDFCustomDPI);

                dialog.CurrentFileTypeList = "*.unknown";
                Assert.Equal("*.pdf", dialog.CurrentFileTypeList);
            }
        }

        // A file type list needs a name no other list has and at least one type; editing a
        // list may keep its own name. The list dialog hands back the lists and the chosen one.
        [Fact]
        public void FileTypeListDialogsCheckNamesAndTypes()
        {
            using (var edit = new UniversalCaptureNewFilterDialog("Scans", new[] { "*.tif", "*.png" }, new[] { "Scans", "Other" }))
            {
                Assert.Equal("Scans", edit.ListName);
                Assert.Equal(new[] { "*.tif", "*.png" }, edit.FileTypes);
                Assert.True(((Button)edit.AcceptButton).Enabled);
            }
            using (var empty = new UniversalCaptureNewFilterDialog(new[] { "Other" }))
            {
                Assert.Empty(empty.FileTypes);
                Assert.False(((Button)empty.AcceptButton).Enabled);
            }
            using (var duplicate = new UniversalCaptureNewFilterDialog("other", new[] { "*.tif" }, new[] { "Scans", "Other" }))
            {
                Assert.False(((Button)duplicate.AcceptButton).Enabled);
            }

            var lists = new[] { new UCFilterTab.FileTypeList("Scans", "*.tif;*.png"), new UCFilterTab.FileTypeList("PDF", "*.pdf") };
            using (var filters = new UniversalCaptureFiltersDialog(lists, lists[1]))
            {
                Assert.Equal(new[] { "Scans", "PDF" }, filters.FileTypeLists.Select(l => l.ListName));
                Assert.Same(lists[1], filters.SelectedFileTypeList);
            }
        }
    }
}
