/*
 * Runs one of three console commands chosen by the first argument: a folder scan, a round trip
 * through the folder import dialogs, or a repository scan with post-processing. Both scan commands
 * wire their pieces in the same order: an EventAggregator shared by a BatchManager and a
 * ScanningService, console subscribers on the scan events, then an engine configuration that is
 * loaded into the service and started. A ManualResetEventSlim, set by ScanningStoppedEvent, lets
 * the main thread wait at most 30 seconds for the scan to end before the service is disposed.
 * MakePages writes the page images that both scan commands read, and Show runs every dialog,
 * optionally capturing and closing it on a timer.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Threading;
using System.Windows.Forms;
using Microsoft.Practices.Prism.PubSubEvents;
using Obnevio.QuickFields;
using Obnevio.QuickFields.BriviZo.Services;
using Obnevio.QuickFields.Configuration;
using Obnevio.QuickFields.Events;
using Obnevio.QuickFields.Models;
using Obnevio.QuickFields.ProcessingModule.Services;
using Obnevio.QuickFields.ScanningModule.Dialogs.UC;
using Obnevio.QuickFields.ScanningModule.Services;
using Obnevio.QuickFields.Services;
using Obnevio.RepositoryAccess;
using Obnevio.RepositoryAccess.Store;

namespace ScanExample
{
    /// <summary>
    /// Does the scanning client's part for 015 (the module's service and dialogs run inside the client):
    ///   ScanExample scan [folder]               scan a folder of page images made for it
    ///   ScanExample dialogs [screenshot-prefix] show the folder import settings and file type list dialogs
    ///   ScanExample repository                  scan two documents of a repository folder and post-process them
    /// </summary>
    internal static class Program
    {
        /// <summary>
        /// Windows Forms expects its UI thread to be a single-threaded apartment, which the dialogs
        /// command needs for its forms.
        /// </summary>
        [STAThread]
        private static int Main(string[] args)
        {
            // A missing first argument becomes the empty string, which falls through to the usage
            // branch.
            switch (args.Length > 0 ? args[0] : string.Empty)
            {
                case "scan":
                    return Scan(args.Length > 1 ? args[1] : null);
                case "dialogs":
                    return ShowDialogs(args.Length > 1 ? args[1] : null);
                case "repository":
                    return ScanRepository();
                default:
                    Console.Error.WriteLine("usage: ScanExample scan [folder] | dialogs [screenshot-prefix] | repository");
                    // Exit code 2 marks a usage error, while each of the three commands returns 0
                    // when it runs to its end.
                    return 2;
            }
        }

        /// <summary>
        /// Scans the folder with the folder import engine through the scanning service, which publishes
        /// what it scans to the processing service.
        /// </summary>
        private static int Scan(string folder)
        {
            // Without an argument the pages go to ScanExample\Pages under the temp folder, where
            // page1.png to page4.png are written or overwritten.
            folder = folder ?? Path.Combine(Path.GetTempPath(), "ScanExample", "Pages");
            MakePages(folder, 4);
            var events = new EventAggregator();
            // Batches are kept under the temp folder, the same root the repository command uses.
            var batches = new BatchManager(events) { RootDirectory = Path.Combine(Path.GetTempPath(), "ScanExample", "Batches") };

            // 013's processing service listens to the scan events; it starts only behind the licence check.
            try
            {
                new ProcessingService(events, batches, null, null, null, null, new AccountService(null), null, new QuickFieldsLicenseService());
                Console.WriteLine("Processing service listening.");
            }
            catch (Exception ex)
            {
                // Any exception from the constructor lands here, and the scan still runs, with the
                // console subscribers below printing the pages.
                Console.WriteLine("The processing service did not start (licence check): " + ex.Message);
                Console.WriteLine("The pages the scanning service publishes to it:");
            }

            // Once set, it stays set, so the Wait below returns at once even if scanning stopped
            // before the main thread reaches it.
            var stopped = new ManualResetEventSlim();
            // Passing true for keepSubscriberReferenceAlive makes the aggregator hold these
            // lambdas strongly; with a weak reference they could be collected before any event
            // arrives.
            events.GetEvent<PageScannedEvent>().Subscribe(p => Console.WriteLine("  page {0} of batch {1}: {2} (from {3})",
                p.PageNumber, p.BatchID, p.ImageFile, p.Tokens["Source File"]), true);
            events.GetEvent<DocumentScannedEvent>().Subscribe(d => Console.WriteLine("  document {0}: {1}", d.Name, d.ElectronicDocumentFile), true);
            events.GetEvent<ScanningStoppedEvent>().Subscribe(o => stopped.Set(), true);

            using (var scanning = new ScanningService(events, batches, null))
            {
                // UniversalCapture is the folder import engine, and SEARCHDIRECTORY points it at
                // the pages just written.
                var engine = new ScanEngineConfiguration { Type = ScannerType.UniversalCapture };
                engine.Properties["SEARCHDIRECTORY"] = folder;
                // Patterns are separated by semicolons, and of these only *.png matches what
                // MakePages writes.
                engine.Properties["PAGEFILTER"] = "*.png;*.tif";
                scanning.LoadConfiguration(engine);
                // Starting comes after LoadConfiguration and after every subscription, so the
                // first published pages already have listeners.
                scanning.StartScanning();
                // IsScanning is read right after the start call and shows whether scanning is
                // running at that moment.
                Console.WriteLine("Scanning {0}: {1}", folder, scanning.IsScanning);
                // Wait returns false after 30 seconds without a stop event; that result is
                // ignored, and the next line reports IsScanning instead.
                stopped.Wait(TimeSpan.FromSeconds(30));
                Console.WriteLine("Scanning stopped: {0}", !scanning.IsScanning);
            }
            return 0;
        }

        /// <summary>
        /// Makes a repository of the repository stand-in with two documents in a folder and scans them
        /// with the repository capture engine through the scanning service; its post-processing group
        /// moves each entry it took (through 012) to a folder named after the entry's template.
        /// </summary>
        private static int ScanRepository()
        {
            // RootFolder is set before Create so the repository's files land under the temp
            // folder.
            RepositoryStore.RootFolder = Path.Combine(Path.GetTempPath(), "ScanExample", "Repository");
            RepositoryStore store = RepositoryStore.Create("localhost", "Example");
            store.Data.Users.Add(new UserRecord { Name = Environment.UserName, IsWindowsAccount = true });
            EntryRecord inbox = store.AddEntry(1, "Inbox", EntryType.Folder, EntryNameOption.Default);
            string images = Path.Combine(Path.GetTempPath(), "ScanExample", "RepositoryPages");
            // Only page1.png and page2.png are needed, one per letter below.
            MakePages(images, 2);
            // Each pass adds one document entry under Inbox with one page; for number 2 that is
            // "Letter 2", with template Correspondence and a copy of page2.png as its image.
            foreach (int number in new[] { 1, 2 })
            {
                EntryRecord document = store.AddEntry(inbox.Id, "Letter " + number, EntryType.Document, EntryNameOption.Default);
                document.TemplateName = "Correspondence";
                var page = new PageRecord { PageId = store.NextId() };
                // The image is copied to the path the store gives for the page's Image part, and
                // overwrite true keeps an existing file there from failing the copy.
                File.Copy(Path.Combine(images, "page" + number + ".png"), store.PagePartPath(page.PageId, "Image"), true);
                document.Pages.Add(page);
            }
            // The entries are committed before the scan, because the engine reaches the repository
            // by server and database name, not through this object.
            store.Commit();
            PrintEntries(store, "Entries before the scan:");

            var events = new EventAggregator();
            var stopped = new ManualResetEventSlim();
            // This command has no DocumentScannedEvent subscriber, so only the pages and the stop
            // are observed.
            events.GetEvent<PageScannedEvent>().Subscribe(p => Console.WriteLine("  page {0}: {1}", p.PageNumber, p.ImageFile), true);
            events.GetEvent<ScanningStoppedEvent>().Subscribe(o => stopped.Set(), true);
            var batches = new BatchManager(events) { RootDirectory = Path.Combine(Path.GetTempPath(), "ScanExample", "Batches") };
            // Unlike the folder scan, a post-processing service is passed here; it carries out the
            // POSTPROCESSINGXML group below.
            using (var scanning = new ScanningService(events, batches, new LFCEPostProcessingService()))
            {
                // This engine type reads documents from the repository named by SERVER and
                // DATABASE, starting at SEARCHFOLDER.
                var engine = new ScanEngineConfiguration { Type = ScannerType.Obnevio_Capture };
                engine.Properties["SERVER"] = "localhost";
                engine.Properties["DATABASE"] = "Example";
                // The search folder is the Inbox folder made above, written as a repository path.
                engine.Properties["SEARCHFOLDER"] = @"\Inbox";
                // The one group applies to Document entries only and holds one MoveAction, with
                // %(TemplateName) filled from each entry, so both letters, whose template is
                // Correspondence, get the path \Processed\Correspondence.
                engine.Properties["POSTPROCESSINGXML"] = "<PostProcessingGroupCollection><PostProcessingGroup><EntryType>Document</EntryType>"
                    + "<PostProcessingActions><PostProcess Type=\"MoveAction\"><Properties><Path>\\Processed\\%(TemplateName)</Path></Properties>"
                    + "</PostProcess></PostProcessingActions></PostProcessingGroup></PostProcessingGroupCollection>";
                scanning.LoadConfiguration(engine);
                Console.WriteLine("Scanning \\Inbox of localhost/Example; pages delivered:");
                scanning.StartScanning();
                // As in Scan, the wait ends on the stop event or after 30 seconds, whichever comes
                // first, and the service is disposed after it.
                stopped.Wait(TimeSpan.FromSeconds(30));
            }
            // The repository is opened anew by server and name rather than reusing store, so the
            // listing shows what was written after the scan, not the object filled before it.
            PrintEntries(RepositoryStore.Open("localhost", "Example"), "Entries after the scan and its post-processing:");
            return 0;
        }

        private static void PrintEntries(RepositoryStore store, string title)
        {
            Console.WriteLine(title);
            // Only document entries are listed, so Inbox and any folder the move created are left
            // out, and GetPath gives each entry's repository path.
            foreach (EntryRecord entry in store.Data.Entries.Where(e => e.Type == EntryType.Document))
            {
                Console.WriteLine("  {0} (entry {1}, {2} page(s))", store.GetPath(entry), entry.Id, entry.Pages.Count);
            }
        }

        /// <summary>
        /// Shows the folder import settings dialog on the engine's properties and writes them back
        /// after OK, as the folder import toolbar does; then the file type list dialogs.
        /// </summary>
        private static int ShowDialogs(string screenshotPrefix)
        {
            // This must run before the first form is created for visual styles to apply.
            Application.EnableVisualStyles();
            string folder = Path.Combine(Path.GetTempPath(), "ScanExample", "Import");
            // Both folders are created so that the search path and the move target exist when the
            // dialog shows them.
            Directory.CreateDirectory(folder);
            Directory.CreateDirectory(folder + "-done");
            var events = new EventAggregator();
            // StartScanning is never called here, since the service only holds the engine
            // properties that the dialog edits.
            using (var scanning = new ScanningService(events, new BatchManager(events), null))
            {
                var engine = new ScanEngineConfiguration { Type = ScannerType.UniversalCapture };
                engine.Properties["SEARCHDIRECTORY"] = folder;
                engine.Properties["INCLUDESUBFOLDERS"] = true;
                engine.Properties["PAGEFILTER"] = "*.pdf";
                engine.Properties["SCANUNTIL"] = true;
                // The value is stored as a boxed int, so the (int) cast below unboxes it; a value
                // boxed as any other numeric type would make that cast throw InvalidCastException.
                engine.Properties["TIMEOUT"] = 45;
                engine.Properties["MOVETOPATH"] = folder + "-done";
                engine.Properties["PDFIMAGEDPI"] = 200;
                scanning.LoadConfiguration(engine);

                using (var dialog = new UniversalCaptureSetupDialog())
                {
                    dialog.SearchPath = (string)scanning.GetScannerProperty("SEARCHDIRECTORY");
                    dialog.SearchSubfolders = (bool)scanning.GetScannerProperty("INCLUDESUBFOLDERS");
                    dialog.CurrentFileTypeList = (string)scanning.GetScannerProperty("PAGEFILTER");
                    dialog.ContinueUntilTimer = (bool)scanning.GetScannerProperty("SCANUNTIL");
                    dialog.ContinueUntilTimeOut = (int)scanning.GetScannerProperty("TIMEOUT");
                    // MoveFiles is set directly because MOVETOPATH is non-empty, and on OK the
                    // path is kept only while the box stays checked.
                    dialog.MoveFiles = true;
                    dialog.MoveFilesPath = (string)scanning.GetScannerProperty("MOVETOPATH");
                    dialog.KeepFilesSeparate = (bool)scanning.GetScannerProperty("PRESORT");
                    // The dialog asks whether drive letters are kept and the property says whether
                    // they are removed, so the value is inverted here and again when written back.
                    dialog.IncludeDriveLetters = !(bool)scanning.GetScannerProperty("REMOVEPATHDRIVE");
                    dialog.ImportPDFImages = (bool)scanning.GetScannerProperty("PDFIMPORTIMAGES");
                    dialog.ImportPDFText = (bool)scanning.GetScannerProperty("PDFIMPORTTEXT");
                    dialog.PDFCustomDPI = (int)scanning.GetScannerProperty("PDFIMAGEDPI");
                    // Properties are written back only on OK, so Cancel leaves the loaded
                    // configuration as it was.
                    if (Show(dialog, screenshotPrefix, "setup") == DialogResult.OK)
                    {
                        scanning.SetScannerProperty("SEARCHDIRECTORY", dialog.SearchPath);
                        scanning.SetScannerProperty("INCLUDESUBFOLDERS", dialog.SearchSubfolders);
                        scanning.SetScannerProperty("PAGEFILTER", dialog.CurrentFileTypeList);
                        scanning.SetScannerProperty("SCANUNTIL", dialog.ContinueUntilTimer);
                        scanning.SetScannerProperty("TIMEOUT", dialog.ContinueUntilTimeOut);
                        // DELETEFILES was not set above, so it appears in the printed list only
                        // from this write.
                        scanning.SetScannerProperty("DELETEFILES", dialog.DeleteFiles);
                        // An empty MOVETOPATH is how an unchecked move box is stored; for example,
                        // unchecking it turns the "-done" folder into an empty string.
                        scanning.SetScannerProperty("MOVETOPATH", dialog.MoveFiles ? dialog.MoveFilesPath : string.Empty);
                        scanning.SetScannerProperty("PRESORT", dialog.KeepFilesSeparate);
                        scanning.SetScannerProperty("REMOVEPATHDRIVE", !dialog.IncludeDriveLetters);
                        scanning.SetScannerProperty("PDFIMPORTIMAGES", dialog.ImportPDFImages);
                        scanning.SetScannerProperty("PDFIMPORTTEXT", dialog.ImportPDFText);
                        scanning.SetScannerProperty("PDFIMAGEDPI", dialog.PDFCustomDPI);
                        // All twelve properties written above are read back through the service to
                        // show what it now holds.
                        foreach (string name in new[] { "SEARCHDIRECTORY", "INCLUDESUBFOLDERS", "PAGEFILTER", "SCANUNTIL", "TIMEOUT", "DELETEFILES",
                            "MOVETOPATH", "PRESORT", "REMOVEPATHDRIVE", "PDFIMPORTIMAGES", "PDFIMPORTTEXT", "PDFIMAGEDPI" })
                        {
                            Console.WriteLine("{0} = {1}", name, scanning.GetScannerProperty(name));
                        }
                    }
                }
            }

            // There are two named lists, each a semicolon-separated pattern string, and lists[0],
            // Scans, is passed as the one selected at first.
            var lists = new[] { new UCFilterTab.FileTypeList("Scans", "*.tif;*.png"), new UCFilterTab.FileTypeList("PDF files", "*.pdf") };
            using (var filters = new UniversalCaptureFiltersDialog(lists, lists[0]))
            {
                if (Show(filters, screenshotPrefix, "filters") == DialogResult.OK)
                {
                    // The lists are read back from the dialog, so any additions, removals or edits
                    // made in it are what gets printed.
                    Console.WriteLine("File type lists: " + string.Join(", ", filters.FileTypeLists.Select(l => l.ListName + " (" + l.FileTypesAsString + ")")));
                }
            }
            // The patterns go in one per array entry, and the result is joined back with
            // semicolons below, for example *.tif;*.png.
            using (var edit = new UniversalCaptureNewFilterDialog("Scans", new[] { "*.tif", "*.png" }, lists.Select(l => l.ListName)))
            {
                if (Show(edit, screenshotPrefix, "newfilter") == DialogResult.OK)
                {
                    Console.WriteLine("Edited list: {0} ({1})", edit.ListName, string.Join(";", edit.FileTypes));
                }
            }
            return 0;
        }

        /// <summary>
        /// Shows the dialog; with a screenshot prefix it saves the screen after a second and closes
        /// the dialog with OK.
        /// </summary>
        private static DialogResult Show(Form dialog, string screenshotPrefix, string name)
        {
            // Without a prefix the dialog simply waits for the user.
            if (screenshotPrefix != null)
            {
                // A Windows Forms timer ticks on the UI thread, through the modal message loop of
                // ShowDialog, so its handler can reach the dialog while it is open.
                var timer = new System.Windows.Forms.Timer { Interval = 1000 };
                timer.Tick += (sender, e) =>
                {
                    // The timer is stopped first so that the capture and the close happen once.
                    timer.Stop();
                    // For example, prefix shot and name setup give shot-setup.png.
                    string file = screenshotPrefix + "-" + name + ".png";
                    using (var bitmap = new Bitmap(dialog.Width, dialog.Height))
                    using (Graphics graphics = Graphics.FromImage(bitmap))
                    {
                        // This copies screen pixels at the dialog's bounds, so anything covering
                        // the dialog is captured too.
                        graphics.CopyFromScreen(dialog.Location, Point.Empty, dialog.Size);
                        bitmap.Save(file);
                    }
                    Console.WriteLine("Saved " + file);
                    // Setting DialogResult on a modal form closes it, and ShowDialog then returns
                    // OK, so the caller takes its OK branch as if the user had confirmed.
                    dialog.DialogResult = DialogResult.OK;
                };
                timer.Start();
            }
            return dialog.ShowDialog();
        }

        /// <summary>
        /// Writes page images "Page N" into the folder.
        /// </summary>
        private static void MakePages(string folder, int count)
        {
            Directory.CreateDirectory(folder);
            for (int number = 1; number <= count; number++)
            {
                // Each page is 850 by 1100 pixels; a new bitmap starts fully transparent, hence
                // the Clear to white.
                using (var bitmap = new Bitmap(850, 1100))
                using (Graphics graphics = Graphics.FromImage(bitmap))
                using (var font = new Font(FontFamily.GenericSansSerif, 48))
                {
                    graphics.Clear(Color.White);
                    graphics.DrawString("Page " + number, font, Brushes.Black, 100, 100);
                    // Files are named page1.png, page2.png and so on, which ScanRepository relies
                    // on when it copies them, and an existing file is overwritten.
                    bitmap.Save(Path.Combine(folder, "page" + number + ".png"), System.Drawing.Imaging.ImageFormat.Png);
                }
            }
        }
    }
}
