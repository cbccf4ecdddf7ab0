/*
 * Builds a sample repository in a file store, then stores two generated invoices through the
 * client's StorageService. It runs a post-processing group on the stored copy of invoice 1001,
 * prints folder listings and that document's fields, and finally opens the folder browser. The
 * shared connection string is used for the client manager, the direct connections and
 * post-processing. CreateRepository must run first so that the user, template, tag and the
 * existing "Invoice 1001" are there before anything is stored. Store results arrive as events
 * published through the EventAggregator and are printed by their subscribers.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using System.Xml;
using Microsoft.Practices.Prism.PubSubEvents;
using Obnevio;
using Obnevio.QuickFields.BriviZo.Services;
using Obnevio.QuickFields.BriviZo.UI;
using Obnevio.QuickFields.Configuration;
using Obnevio.QuickFields.Connection;
using Obnevio.QuickFields.Events;
using Obnevio.QuickFields.Models;
using Obnevio.RepositoryAccess;
using Obnevio.RepositoryAccess.Store;
using Document = Obnevio.QuickFields.Models.Document;
using FieldType = Obnevio.QuickFields.Connection.FieldType;
using RepositoryConnection = Obnevio.QuickFields.RepositoryAccess.BriviZo;

namespace RepositoryExample
{
    /// <summary>
    ///   RepositoryExample [store folder] [screenshot.png]
    /// Creates the repository "Example" on server "localhost" in the repository stand-in's store (default
    /// &lt;temp&gt;/RepositoryExample), stores two captured invoices through the client's StorageService, runs a
    /// post-processing action group on one, lists the folder, and opens the folder browser on it. With a
    /// screenshot path the browser is saved and closed after a second; without one it waits for the user.
    /// </summary>
    internal static class Program
    {
        /// <summary>
        /// The user in this string matches the one CreateRepository adds, and the database name
        /// matches the repository it creates.
        /// </summary>
        private const string ConnectionString = "Server=localhost;Database=Example;User=clerk;Password=capture";

        /// <summary>
        /// One document group with three actions in order: assign the Approved tag, set Status to
        /// Paid, and move the entry into the Paid folder. Main reads only the first group element.
        /// </summary>
        private const string PostProcessing =
            "<PostProcessingGroupCollection><PostProcessingGroup><EntryType>Document</EntryType><PostProcessingActions>" +
            "<PostProcess Type=\"AssignTagsAction\"><Properties><TagCollection><Tag Set=\"True\" Description=\"Vendor %(Field.Vendor)\">Approved</Tag></TagCollection></Properties></PostProcess>" +
            "<PostProcess Type=\"AssignFieldsAction\"><Properties><FieldCollection><Field FName=\"Status\" FType=\"String\" MultiValued=\"False\"><FieldDataCollection><FVal>Paid</FVal></FieldDataCollection></Field></FieldCollection></Properties></PostProcess>" +
            "<PostProcess Type=\"MoveAction\"><Properties><Path>Example\\Invoices\\Paid</Path></Properties></PostProcess>" +
            "</PostProcessingActions></PostProcessingGroup></PostProcessingGroupCollection>";

        [STAThread]
        private static int Main(string[] args)
        {
            // Without an argument the store lives in RepositoryExample under the temp path.
            RepositoryStore.RootFolder = args.Length > 0 ? args[0] : Path.Combine(Path.GetTempPath(), "RepositoryExample");
            string screenshot = args.Length > 1 ? args[1] : null;
            CreateRepository();

            // The client registers the document class's connection, then stores through StorageService.
            var manager = new BriviZoManager();
            // The returned ID is what BrowseFolder needs later; the name "Invoices" matches the
            // DocumentClassConfiguration name each captured document carries.
            string connectionID = manager.AddConnection(Util.ConvertStringToSecureString(ConnectionString), "Invoices");
            var events = new EventAggregator();
            // Both subscriptions only print, so a failed store is reported but does not stop Main.
            events.GetEvent<DocumentStoredEvent>().Subscribe(d => Console.WriteLine("Stored   invoice " + d.GetFieldValue("Invoice Number")));
            events.GetEvent<StoreDocumentErrorEvent>().Subscribe(e => Console.WriteLine("Failed   " + e.Document.Name + ": " + e.Error.Message));
            var storage = new StorageService(manager, events);

            // Capture files go under the store root, so a custom store folder also holds the
            // generated pages.
            string captureFolder = Path.Combine(RepositoryStore.RootFolder, "capture");
            Directory.CreateDirectory(captureFolder);
            Document first = Capture(captureFolder, "1001", "Acme", "12.50", new[] { "Bolts", "Nuts" }, new[] { 2m, 10.5m });
            Document second = Capture(captureFolder, "1002", "Globex", "99.00", new[] { "Gears" }, new[] { 99m });
            // Wait blocks until both stores finish; an exception thrown by the task itself
            // surfaces here wrapped in an AggregateException.
            storage.StoreAll(new[] { first, second }).Wait();

            using (RepositoryConnection conn = RepositoryConnection.CreateConnection(ConnectionString))
            {
                FolderInfo folder = Folder.GetFolderInfo(@"\Invoices", conn.ISession);
                // The lookup expects the " (2)" suffix because CreateRepository has already placed
                // "Invoice 1001" in \Invoices; it fails if the second stored name differs.
                int storedId = Obnevio.RepositoryAccess.Document.GetDocumentInfo(folder, "Invoice 1001 (2)", conn.ISession).Id;

                // Post-processing as the scanning module runs it: groups read from XML, run by the service.
                var postProcessing = new LFCEPostProcessingService();
                var groups = new List<PostProcessingGroup>();
                using (XmlReader reader = XmlReader.Create(new StringReader(PostProcessing)))
                {
                    // Positions the reader on the first group element so ReadXml starts there.
                    reader.ReadToFollowing("PostProcessingGroup");
                    var group = new PostProcessingGroup(postProcessing);
                    group.ReadXml(reader);
                    groups.Add(group);
                }
                postProcessing.RunGroupActions(groups, PostProcessingGroup.Document, storedId, storedId, Util.ConvertStringToSecureString(ConnectionString), new TokenResolver());

                ListFolder(conn, @"\Invoices");
                ListFolder(conn, @"\Invoices\Paid");
                // Looked up by id rather than by path because the move action has already taken
                // the entry out of \Invoices.
                using (DocumentInfo paid = Obnevio.RepositoryAccess.Document.GetDocumentInfo(storedId, conn.ISession))
                {
                    FieldValueCollection values = paid.GetFieldValues();
                    // Line Item comes back as an object array because it is multi-valued; Single
                    // throws unless exactly one tag is assigned.
                    Console.WriteLine("{0}: template {1}, {2} pages, Status={3}, Line Item={4}, tag comment '{5}', annotations {6}",
                        paid.Path, paid.TemplateName, paid.PageCount, values["Status"], string.Join("|", (object[])values["Line Item"]),
                        paid.GetAssignedTags().Single().Comment, paid.GetPageInfo(1).GetAnnotations().Count);
                }
            }

            // The folder browser as the client opens it (modal, through the folder browser service).
            Application.EnableVisualStyles();
            // BrowseFolder shows a modal dialog and blocks Main, so the capture has to run from a
            // timer that ticks inside the dialog's message loop.
            Timer timer = null;
            if (screenshot != null)
            {
                timer = new Timer { Interval = 1000 };
                timer.Tick += (sender, e) =>
                {
                    LfFolderBrowserDialog dialog = Application.OpenForms.OfType<LfFolderBrowserDialog>().FirstOrDefault();
                    if (dialog == null)
                    {
                        // Returning without stopping keeps the timer polling every second until
                        // the dialog is open.
                        return;
                    }
                    timer.Stop();
                    using (var bitmap = new Bitmap(dialog.Width, dialog.Height))
                    using (Graphics graphics = Graphics.FromImage(bitmap))
                    {
                        graphics.CopyFromScreen(dialog.Location, Point.Empty, dialog.Size);
                        bitmap.Save(screenshot);
                    }
                    Console.WriteLine("Saved " + screenshot);
                    Console.WriteLine("Selected in the browser: " + dialog.SelectedEntryPath);
                    // Setting DialogResult closes the modal dialog, which lets BrowseFolder
                    // return.
                    dialog.DialogResult = DialogResult.OK;
                };
                timer.Start();
            }
            // Under Mono the tree loses its selection when the dialog closes, so the service gives back the
            // initial path here (on Windows it gives the selected entry's path).
            string chosen = new ObnevioFolderBrowserService(manager).BrowseFolder(connectionID, @"\Invoices\Paid");
            Console.WriteLine("BrowseFolder returned: " + chosen);
            return 0;
        }

        /// <summary>A repository with a user, an Invoice template (its line fields a multi-value group), tags, and
        /// a document "Invoice 1001" already in \Invoices.</summary>
        private static void CreateRepository()
        {
            RepositoryStore store = RepositoryStore.Create("localhost", "Example");
            RepositoryData data = store.Data;
            data.Users.Add(new UserRecord { Name = "clerk", Password = "capture" });
            var fields = new[]
            {
                new FieldRecord { Name = "Invoice Number", Type = FieldType.String, IsRequired = true, Length = 20 },
                new FieldRecord { Name = "Vendor", Type = FieldType.List, Items = { "Acme", "Globex" } },
                new FieldRecord { Name = "Amount", Type = FieldType.Number, Format = FieldFormat.Currency, FormatPattern = "$" },
                new FieldRecord { Name = "Line Item", Type = FieldType.String, IsMultiValue = true },
                new FieldRecord { Name = "Line Amount", Type = FieldType.Number, IsMultiValue = true },
                new FieldRecord { Name = "Status", Type = FieldType.String },
            };
            // Each template, field and tag takes its id from store.NextId, so all records get
            // distinct ids.
            var template = new TemplateRecord { Id = store.NextId(), Name = "Invoice", Description = "Supplier invoices" };
            foreach (FieldRecord field in fields)
            {
                field.Id = store.NextId();
                data.Fields.Add(field);
                template.Fields.Add(field.Name);
            }
            // Both multi-value line fields share group 1, named "Lines", so their values are kept
            // as one set of rows.
            template.Groups["Line Item"] = 1;
            template.Groups["Line Amount"] = 1;
            template.GroupNames[1] = "Lines";
            data.Templates.Add(template);
            data.Tags.Add(new TagRecord { Id = store.NextId(), Name = "Approved", Description = "Approved for payment" });
            // The records are written before the connection below opens against the store.
            store.Commit();

            using (RepositoryConnection conn = RepositoryConnection.CreateConnection(ConnectionString))
            using (var existing = new DocumentInfo(conn.ISession))
            {
                // CreateFolders returns the id of the \Invoices folder, and the existing document
                // is created in that folder.
                int folderId = Obnevio.QuickFields.RepositoryAccess.LFUtil.CreateFolders(@"\Invoices", string.Empty, EntryNameOption.Default, conn);
                existing.Create(Folder.GetFolderInfo(folderId, conn.ISession), "Invoice 1001", string.Empty, EntryNameOption.Default);
                existing.Save();
            }
            Console.WriteLine("Created repository Example in " + store.Folder);
        }

        /// <summary>A captured invoice as processing leaves it: two image pages with text, fields and a tag as
        /// tokens, an annotation (sticky note) on the first page.</summary>
        private static Document Capture(string folder, string number, string vendor, string amount, string[] items, decimal[] lineAmounts)
        {
            // The name token is resolved from the Invoice Number field, so number 1001 gives
            // "Invoice 1001".
            var document = new Document
            {
                Name = "Invoice %(Field.Invoice Number)",
                Path = @"\Invoices",
                Template = "Invoice",
                DocumentClassConfiguration = new ConfigurationItem { Name = "Invoices" },
            };
            for (int i = 1; i <= 2; i++)
            {
                string text = string.Format("Invoice {0} from {1}, page {2}", number, vendor, i);
                // Files are named from the number and page; for number 1001, page 2 gives
                // 1001-2.png and 1001-2.txt.
                var page = new Page { PageNumber = i, ImageFile = Path.Combine(folder, number + "-" + i + ".png"), TextFile = Path.Combine(folder, number + "-" + i + ".txt") };
                using (var bitmap = new Bitmap(320, 200))
                using (Graphics graphics = Graphics.FromImage(bitmap))
                using (var font = new Font(FontFamily.GenericSansSerif, 12))
                {
                    graphics.Clear(Color.White);
                    graphics.DrawString(text, font, Brushes.Black, new RectangleF(10, 10, 300, 180));
                    bitmap.Save(page.ImageFile, System.Drawing.Imaging.ImageFormat.Png);
                }
                File.WriteAllText(page.TextFile, text);
                // Only page 1 gets an annotation file, named after the number alone (for example
                // 1001.ann).
                if (i == 1)
                {
                    page.AnnotationFile = Path.Combine(folder, number + ".ann");
                    File.WriteAllText(page.AnnotationFile, "<Annotations><Annotation Type=\"8\" ZOrder=\"1\" Left=\"200\" Top=\"20\" Text=\"Check the total\" KeepHistory=\"0\" Color=\"65535\"><LfData Comment=\"\" IsProtected=\"0\" IsPublic=\"1\" /></Annotation></Annotations>");
                }
                document.Pages.Add(page);
            }
            document.SetFieldValue("Invoice Number", number);
            document.SetFieldValue("Vendor", vendor);
            document.SetFieldValue("Amount", amount);
            // Multi-value fields take arrays; for example invoice 1001 gets the items Bolts and
            // Nuts with the amounts 2 and 10.5.
            document.SetFieldValue("Line Item", items);
            document.SetFieldValue("Line Amount", lineAmounts);
            document.AddToken("_Tag.Approved_", "captured", true);
            return document;
        }

        private static void ListFolder(RepositoryConnection conn, string path)
        {
            // The listing returns every entry type with name, type and id columns, which are read
            // back by column below.
            var settings = new EntryListingSettings { EntryFilter = EntryTypeFilter.Any };
            settings.AddColumn(SystemColumn.Name);
            settings.AddColumn(SystemColumn.EntryType);
            settings.AddColumn(SystemColumn.EntryId);
            using (FolderInfo folder = Folder.GetFolderInfo(path, conn.ISession))
            using (EntryListingBase listing = folder.OpenFolderListing(settings, 100))
            {
                Console.WriteLine("Listing of " + path + ":");
                // Listing rows are numbered from 1 through RowCount inclusive.
                for (int row = 1; row <= listing.RowCount; row++)
                {
                    Console.WriteLine("  {0,-20} {1,-9} id {2}", listing.GetDatumAsString(row, SystemColumn.Name),
                        (EntryType)(int)listing.GetDatum(row, SystemColumn.EntryType), listing.GetDatum(row, SystemColumn.EntryId));
                }
            }
        }
    }
}
