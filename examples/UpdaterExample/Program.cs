/*
 * Runs the session-update add-in three times against one session and prints what it changed.
 * CreateRepository writes the current repository, and CreateSession builds a session whose Invoice
 * class and document still reflect an older state of it; the Server and RepositoryName constants
 * and matching ids tie the two together. The first run is interactive, with a timer from
 * AnswerDialog driving the UpdaterForm, and the other two are silent, the third forced through the
 * ForceUpdate property. Print shows the class and document before and after, and the newest log
 * file in the logs folder is printed last.
 */
using System;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using Obnevio.BatchProcessor;
using Obnevio.BatchProcessor.ComponentModel;
using Obnevio.QuickFields;
using Obnevio.QuickFields.ComponentModel;
using Obnevio.QuickFields.Connection;
using Obnevio.QuickFields.MetadataUpdater;
using Obnevio.QuickFields.MetadataUpdater.Items;
using Obnevio.QuickFields.MetadataUpdater.UI;
using Obnevio.RepositoryAccess.Store;
using ComponentFieldType = Obnevio.ComponentModel.FieldType;
using Timer = System.Windows.Forms.Timer;

namespace UpdaterExample
{
    /// <summary>
    ///   UpdaterExample [screenshot.png]
    /// Does the designer's part for the session-update add-in: fills a repository of the stand-in store, opens a
    /// session whose document class was designed against an older state of it, runs the add-in with its
    /// UpdaterForm (answering the conflict with the panel's Resolve, as a user would) and again silently, and
    /// prints what changed and the log.
    /// </summary>
    internal static class Program
    {
        /// <summary>
        /// The repository store and the class's connection profile both use these names, so the
        /// class points at the repository made here.
        /// </summary>
        private const string Server = "UpdaterExample";
        private const string RepositoryName = "Invoices";

        [STAThread]
        private static int Main(string[] args)
        {
            string screenshot = args.Length > 0 ? args[0] : null;
            string logFolder = Path.Combine(Path.GetTempPath(), "UpdaterExampleLogs");
            // The log files are later looked for in the UpdateLogs subfolder of this folder.
            BaseAddInSettings settings = new BaseAddInSettings();
            settings.Directory = logFolder;

            CreateRepository();
            QFSession session = CreateSession();
            QF8DocumentClass invoice = (QF8DocumentClass)session.ClassManager["Invoice"];
            // The session is registered and made current before any add-in run.
            BPManager.Instance.Sessions.Add(session);
            BPManager.Instance.CurrentSession = session;

            Console.WriteLine("Before the update:");
            Print(session, invoice);

            // The designer opens the session: the add-in runs with its dialog.
            BPManager.Application.IsSilent = false;
            // The timer is started before Run so that its ticks can answer the form while the
            // add-in shows it.
            AnswerDialog(screenshot);
            AddinExecutionContext opened = Run(session, AddInExecutionSource.SessionOpen, false);
            Console.WriteLine();
            // A modified run is signalled by IsModified being present, not by its value, while
            // Cancelled is read with the indexer.
            Console.WriteLine("After the update with the dialog (modified: {0}, cancelled: {1}):", opened.Properties.ContainsKey("IsModified"), opened.Properties["Cancelled"]);
            Print(session, invoice);

            // Opened again the same day: the once-a-day setting skips it; forced, it runs silently.
            BPManager.Application.IsSilent = true;
            AddinExecutionContext again = Run(session, AddInExecutionSource.SessionOpen, false);
            Console.WriteLine();
            // The second run is reported as skipped when it left no Cancelled property.
            Console.WriteLine("Opened again today: {0}", again.Properties.ContainsKey("Cancelled") ? "updated" : "skipped (updated today)");
            // The forced run's context is not kept, and only its log is read below.
            Run(session, AddInExecutionSource.SessionOpen, true);
            Console.WriteLine("Forced silent update done.");

            // The log with the latest LastWriteTime is taken as the silent run's.
            string log = new DirectoryInfo(Path.Combine(logFolder, "UpdateLogs")).GetFiles("*.log").OrderBy(f => f.LastWriteTime).Last().FullName;
            Console.WriteLine();
            Console.WriteLine("Log of the silent run (" + log + "):");
            Console.WriteLine(File.ReadAllText(log));
            return 0;
        }

        private static AddinExecutionContext Run(QFSession session, AddInExecutionSource source, bool force)
        {
            // Each run gets a fresh context, so properties from one run never reach the next.
            AddinExecutionContext context = new AddinExecutionContext(source);
            if (force)
            {
                context.Properties["ForceUpdate"] = true;
            }
            // The add-in is initialized with the session before Execute and disposed after each
            // run.
            using (QFSessionUpdateAddIn addIn = new QFSessionUpdateAddIn())
            {
                addIn.Initialize(null, session);
                addIn.Execute(context);
            }
            return context;
        }

        /// <summary>
        /// While the dialog is open: a conflict panel is answered with Resolve (after the screenshot), and the
        /// dialog is closed with its Close button once the update finished.
        /// </summary>
        private static void AnswerDialog(string screenshot)
        {
            // The timer ticks every 300 ms on the UI thread, also while the add-in's form is
            // modal.
            Timer timer = new Timer { Interval = 300 };
            timer.Tick += (sender, e) =>
            {
                UpdaterForm form = Application.OpenForms.OfType<UpdaterForm>().FirstOrDefault();
                // Until the form exists and is visible, ticks do nothing.
                if (form == null || !form.Visible)
                {
                    return;
                }
                ConflictUIBase conflict = form.Controls.OfType<ConflictUIBase>().FirstOrDefault(c => c.Visible);
                // uxCancel is the button whose text reads Close once the update has finished.
                Button close = (Button)form.Controls.Find("uxCancel", true)[0];
                // The first tick that sees a conflict panel only marks it through Tag, and the
                // next tick, 300 ms later, captures and resolves, which gives the panel time to
                // paint.
                if (conflict != null && conflict.Tag == null)
                {
                    conflict.Tag = "shown";
                }
                else if (conflict != null)
                {
                    // Only the first capture is written, because Save clears screenshot: with a
                    // conflict that is the conflict panel, and without one it is the finished
                    // form.
                    Save(form, ref screenshot);
                    Console.WriteLine("Conflict: " + conflict.ConflictMessage + " -> Resolve");
                    ((Button)conflict.Controls.Find("uxResolve", true)[0]).PerformClick();
                }
                else if (close.Text == "Close")
                {
                    Save(form, ref screenshot);
                    // The timer is stopped before the click so ticking ends with the form.
                    timer.Stop();
                    close.PerformClick();
                }
            };
            timer.Start();
        }

        private static void Save(Form form, ref string screenshot)
        {
            // Without a file name nothing is captured.
            if (screenshot == null)
            {
                return;
            }
            using (Bitmap bitmap = new Bitmap(form.Width, form.Height))
            using (Graphics graphics = Graphics.FromImage(bitmap))
            {
                graphics.CopyFromScreen(form.Location, Point.Empty, form.Size);
                bitmap.Save(screenshot);
            }
            Console.WriteLine("Saved " + screenshot);
            // Clearing through ref reaches the variable the timer's handler captured, so later
            // ticks skip the capture.
            screenshot = null;
        }

        /// <summary>
        /// The repository as it is now: the template "Invoice" renamed its field Vendor (now a list), made
        /// Invoice Number longer, dropped Memo and added Due Date; the tag Approved became a security tag,
        /// Paid is new and Obsolete is gone.
        /// </summary>
        private static void CreateRepository()
        {
            RepositoryStore store = RepositoryStore.Create(Server, RepositoryName);
            store.Data.Users.Add(new UserRecord { Name = "admin", Password = "secret" });
            // Ids 11 to 14 match Template(), so the repository's Vendor Name (12) and the
            // session's Vendor (12) are one field, and Invoice Number grows from 10 to 20.
            store.Data.Fields.Add(new FieldRecord { Id = 11, Name = "Invoice Number", Type = FieldType.String, Length = 20, IsRequired = true });
            store.Data.Fields.Add(new FieldRecord { Id = 12, Name = "Vendor Name", Type = FieldType.List, Items = { "ACME", "Globex" } });
            store.Data.Fields.Add(new FieldRecord { Id = 13, Name = "Amount", Type = FieldType.Number });
            store.Data.Fields.Add(new FieldRecord { Id = 14, Name = "Memo", Type = FieldType.String, Length = 200 });
            store.Data.Fields.Add(new FieldRecord { Id = 15, Name = "Due Date", Type = FieldType.Date });
            // The template keeps id 5 and the name Invoice but lists Due Date where the session's
            // has Memo.
            store.Data.Templates.Add(new TemplateRecord { Id = 5, Name = "Invoice", Fields = { "Invoice Number", "Vendor Name", "Amount", "Due Date" } });
            // Tag 21 keeps its id and name but is secure here, while the session holds it as an
            // info tag; 22 is not in the session, and the session's 23 is not here.
            store.Data.Tags.Add(new TagRecord { Id = 21, Name = "Approved", IsSecure = true });
            store.Data.Tags.Add(new TagRecord { Id = 22, Name = "Paid" });
            store.Commit();
        }

        /// <summary>
        /// The session as the designer saved it: the class Invoice with the template, fields and tags the
        /// repository had then, and one captured document.
        /// </summary>
        private static QFSession CreateSession()
        {
            QFSession session = new QFSession("Invoices") { Path = "Invoices.qfx" };
            QF8DocumentClass invoice = new QF8DocumentClass("Invoice") { Id = 1 };
            // The profile's password equals the admin user's password in the repository.
            invoice.Profile = new ConnectionProfile(new SecureString("secret")) { Server = Server, Repository = RepositoryName, User = "admin", ProfileName = "Invoices" };
            invoice.Volume.Name = "DEFAULT";

            // Template() is called twice so that the long-term template and the fields' template
            // are separate objects.
            TemplateProperties archived = Template();
            invoice.Repository.LongTermTemplates.Add(archived);
            invoice.Repository.Tags.Add(new TagProperties { Id = 21, Name = "Approved", TagType = TagType.InfoTag });
            invoice.Repository.Tags.Add(new TagProperties { Id = 23, Name = "Obsolete", TagType = TagType.InfoTag });
            invoice.Fields.Template = Template();
            // Required field names are kept in lower case, as in Template().
            invoice.Fields.TemplateRequiredFields.Add("invoice number");
            invoice.Fields.SynchronizeDesignCache();
            Tags tags = invoice.DocumentProperties.Tags;
            // ToList copies the repository tags into a list of its own, so Definitions[0] is
            // Approved.
            tags.Definitions = invoice.Repository.Tags.ToList();
            tags.SetTagValue(tags.Definitions[0], true, "checked by the clerk");
            session.ClassManager.Add(invoice);

            QFDocument document = new QFDocument(invoice) { Name = "INV-1001", StorageItemId = "doc-1", FolderPath = @"\Invoices" };
            document.Fields.FieldValueStore["Invoice Number"] = new object[] { "INV-1001" };
            // Values are stored as object arrays by field name, and Vendor and Memo are names the
            // repository's template no longer has.
            document.Fields.FieldValueStore["Vendor"] = new object[] { "ACME" };
            document.Fields.FieldValueStore["Memo"] = new object[] { "Pay by Friday" };
            document.Tags.TagValueStore.SetTag(new TagProperties { Id = 21, Name = "Approved" }, "yes");
            // Obsolete is assigned with a null value, and it exists only in the session, not in
            // the repository.
            document.Tags.TagValueStore.SetTag(new TagProperties { Id = 23, Name = "Obsolete" }, null);
            // The repository, folder and document form the tree the document manager holds, which
            // Print searches by class.
            Repository repository = new Repository { Name = RepositoryName };
            Folder folder = new Folder { Name = @"\Invoices" };
            repository.Add(folder);
            folder.Add(document);
            session.DocumentManager.Add(repository);
            return session;
        }

        private static TemplateProperties Template()
        {
            TemplateProperties template = new TemplateProperties { Id = 5, Name = "Invoice" };
            // Invoice Number is 10 long here against 20 in the repository, and Vendor is
            // ShortAlpha 40 here against a list there.
            template.Fields.Add(new FieldProperties { Id = 11, Name = "Invoice Number", Type = ComponentFieldType.ShortAlpha, Size = 10, IsRequired = true });
            template.Fields.Add(new FieldProperties { Id = 12, Name = "Vendor", Type = ComponentFieldType.ShortAlpha, Size = 40, Rank = 1 });
            template.Fields.Add(new FieldProperties { Id = 13, Name = "Amount", Type = ComponentFieldType.Numeric, Rank = 2 });
            template.Fields.Add(new FieldProperties { Id = 14, Name = "Memo", Type = ComponentFieldType.ShortAlpha, Size = 200, Rank = 3 });
            template.TemplateRequiredFields.Add("invoice number");
            return template;
        }

        private static void Print(QFSession session, QF8DocumentClass invoice)
        {
            // A size is shown only when it is greater than zero, for example Invoice Number
            // [ShortAlpha 10] but Amount [Numeric].
            Console.WriteLine("  template {0} (id {1}): {2}", invoice.Template.Name, invoice.Template.Id,
                string.Join(", ", invoice.Template.Fields.Select(f => f.Name + " [" + f.Type + (f.Size > 0 ? " " + f.Size : string.Empty) + "]")));
            Console.WriteLine("  additional fields: {0}", string.Join(", ", invoice.Fields.AdditionalFields.Select(f => f.Name)));
            Console.WriteLine("  tags: {0}", string.Join(", ", invoice.DocumentProperties.Tags.Definitions.Select(t => t.Name + " (" + t.TagType + ")")));
            Console.WriteLine("  volume: {0} (id {1})", invoice.Volume.Name, invoice.Volume.Id);
            foreach (QFDocument document in session.DocumentManager.FindDocumentsByDocumentClass(invoice))
            {
                // The several values of one field are joined with |, and only the names of
                // assigned tags are listed.
                Console.WriteLine("  document {0}: {1}; tags {2}", document.Name,
                    string.Join(", ", document.Fields.FieldValueStore.FieldNames.Select(n => n + "=" + string.Join("|", document.Fields.FieldValueStore[n]))),
                    string.Join(", ", document.Tags.TagValueStore.GetAssignedTagValues(null).Select(p => p.First.Name)));
            }
        }
    }
}
