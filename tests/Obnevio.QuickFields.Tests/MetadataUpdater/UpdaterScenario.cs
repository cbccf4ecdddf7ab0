using System;
using System.IO;
using System.Linq;
using System.Threading;
using System.Windows.Forms;
using Obnevio.BatchProcessor;
using Obnevio.BatchProcessor.ComponentModel;
using Obnevio.QuickFields.ComponentModel;
using Obnevio.QuickFields.Connection;
using Obnevio.QuickFields.MetadataUpdater;
using Obnevio.QuickFields.MetadataUpdater.Items;
using Obnevio.QuickFields.MetadataUpdater.UI;
using Obnevio.RepositoryAccess.Store;
using ComponentFieldType = Obnevio.ComponentModel.FieldType;
using Timer = System.Windows.Forms.Timer;

namespace Obnevio.QuickFields.Tests.MetadataUpdater
{
    /// <summary>
    /// A repository of the stand-in store as it is now, and an open session whose class "Invoice" was designed
    /// when the repository's template had the field Vendor (now "Vendor Name", a list) and Memo (now off the
    /// template), and its tags Approved (now a security tag) and Obsolete (now deleted).
    /// </summary>
    internal sealed class UpdaterScenario
    {
        public readonly string Server = "UpdaterTests";
        public readonly string RepositoryName = "Upd" + Guid.NewGuid().ToString("N").Substring(0, 8);
        public readonly string LogFolder = Path.Combine(Path.GetTempPath(), "UpdaterTests", Guid.NewGuid().ToString("N"));

        public UpdaterScenario()
        {
            // The host runs silently here (as the other engine tests set it); the dialog tests choose the dialog
            // through the add-in.
            BPManager.Application.IsSilent = true;
            BaseAddInSettings settings = new BaseAddInSettings();
            settings.Directory = LogFolder;
            settings.UniqueDirectory = "UpdateLogs";
            settings.RunUpdateWhenSessionOpens = true;
            settings.UpdateOnceADay = true;
            settings.LogEvents = true;
            settings.CleanUpdateLogs = true;
            settings.AutoCloseUpdateDialog = true;
            settings.TimeToLiveInDays = 7;
            new EmailLogSettings().EmailUpdateLog = false;

            RepositoryStore store = RepositoryStore.Create(Server, RepositoryName);
            store.Data.Users.Add(new UserRecord { Name = "admin", Password = "secret" });
            store.Data.Fields.Add(new FieldRecord { Id = 11, Name = "Invoice Number", Type = FieldType.String, Length = 20, IsRequired = true });
            store.Data.Fields.Add(new FieldRecord { Id = 12, Name = "Vendor Name", Type = FieldType.List, Items = { "ACME", "Globex" } });
            store.Data.Fields.Add(new FieldRecord { Id = 14, Name = "Memo", Type = FieldType.String, Length = 200 });
            store.Data.Fields.Add(new FieldRecord { Id = 15, Name = "Due Date", Type = FieldType.Date });
            store.Data.Templates.Add(new TemplateRecord { Id = 5, Name = "Invoice", Fields = { "Invoice Number", "Vendor Name", "Due Date" } });
            store.Data.Templates.Add(new TemplateRecord { Id = 6, Name = "Receipt", Fields = { "Invoice Number" } });
            store.Data.Tags.Add(new TagRecord { Id = 21, Name = "Approved", IsSecure = true });
            store.Data.Tags.Add(new TagRecord { Id = 22, Name = "Paid" });
            store.Commit();

            Session = new QFSession("Invoices");
            Invoice = AddClass("Invoice", 1, 5, "Invoice");
            Document = new QFDocument(Invoice) { Name = "INV-1", StorageItemId = "1" };
            Document.Fields.FieldValueStore["Invoice Number"] = new object[] { "INV-1" };
            Document.Fields.FieldValueStore["Vendor"] = new object[] { "ACME" };
            Document.Fields.FieldValueStore["Memo"] = new object[] { "rush" };
            Document.Tags.TagValueStore.SetTag(new TagProperties { Id = 21, Name = "Approved" }, "yes");
            Document.Tags.TagValueStore.SetTag(new TagProperties { Id = 23, Name = "Obsolete" }, null);
            var repository = new Obnevio.BatchProcessor.ComponentModel.Repository { Name = RepositoryName };
            Folder folder = new Folder { Name = "Invoices" };
            repository.Add(folder);
            folder.Add(Document);
            Session.DocumentManager.Add(repository);
            BPManager.Instance.Sessions.Add(Session);
        }

        public QFSession Session { get; private set; }

        public QF8DocumentClass Invoice { get; private set; }

        public QFDocument Document { get; private set; }

        /// <summary>
        /// A class designed against the template (id, name) with the fields Invoice Number, Vendor and Memo.
        /// </summary>
        public QF8DocumentClass AddClass(string name, int id, int templateId, string templateName)
        {
            QF8DocumentClass documentClass = new QF8DocumentClass(name) { Id = id };
            documentClass.Profile = new ConnectionProfile(new SecureString("secret")) { Server = Server, Repository = RepositoryName, User = "admin" };
            documentClass.Volume.Name = "DEFAULT";
            documentClass.Repository.LongTermTemplates.Add(Template(templateId, templateName));
            documentClass.Repository.Tags.Add(new TagProperties { Id = 21, Name = "Approved", TagType = TagType.InfoTag });
            documentClass.Repository.Tags.Add(new TagProperties { Id = 23, Name = "Obsolete", TagType = TagType.InfoTag });
            documentClass.Fields.Template = Template(templateId, templateName);
            documentClass.Fields.SynchronizeDesignCache();
            Tags tags = documentClass.DocumentProperties.Tags;
            tags.Definitions = documentClass.Repository.Tags.ToList();
            tags.SetTagValue(tags.Definitions[0], true, "checked");
            Session.ClassManager.Add(documentClass);
            return documentClass;
        }

        private static TemplateProperties Template(int id, string name)
        {
            TemplateProperties template = new TemplateProperties { Id = id, Name = name };
            template.Fields.Add(new FieldProperties { Id = 11, Name = "Invoice Number", Type = ComponentFieldType.ShortAlpha, Size = 10 });
            template.Fields.Add(new FieldProperties { Id = 12, Name = "Vendor", Type = ComponentFieldType.ShortAlpha, Rank = 1 });
            template.Fields.Add(new FieldProperties { Id = 14, Name = "Memo", Type = ComponentFieldType.ShortAlpha, Rank = 2 });
            return template;
        }

        /// <summary>
        /// Set when a dialog add-in's update, which runs on a worker thread, has ended. It may still log after the
        /// dialog closed, so Run waits for it: a later write would open a new log under the next test's settings.
        /// </summary>
        internal static readonly ManualResetEventSlim WorkerDone = new ManualResetEventSlim();

        public static AddinExecutionContext Run(IQFAddIn addIn, object item, AddInExecutionSource source, bool force = false)
        {
            AddinExecutionContext context = new AddinExecutionContext(source);
            if (force)
            {
                context.Properties["ForceUpdate"] = true;
            }
            WorkerDone.Reset();
            using ((IDisposable)addIn)
            {
                ((IInitialize)addIn).Initialize(null, item);
                addIn.Execute(context);
                if (addIn is DialogSessionUpdateAddIn || addIn is DialogClassUpdaterAddIn)
                {
                    // The worker may still call into the closed dialog's thread, so the wait pumps messages.
                    for (int waited = 0; !WorkerDone.Wait(10) && waited < 3000; waited++)
                    {
                        Application.DoEvents();
                    }
                }
            }
            return context;
        }

        public string[] LogFiles()
        {
            string folder = Path.Combine(LogFolder, "UpdateLogs");
            return Directory.Exists(folder) ? Directory.GetFiles(folder, "*.log") : new string[0];
        }

        /// <summary>
        /// Plays the user at the UpdaterForm: each conflict panel shown is handed to answer (after it was
        /// painted once); when the update finished, the log text is kept and the dialog closed.
        /// </summary>
        public static Timer AnswerDialog(Action<ConflictUIBase> answer, Action<UpdaterForm> finished)
        {
            Timer timer = new Timer { Interval = 100 };
            int ticks = 0;
            timer.Tick += (sender, e) =>
            {
                UpdaterForm form = Application.OpenForms.OfType<UpdaterForm>().FirstOrDefault();
                if (form == null || !form.Visible)
                {
                    return;
                }
                if (++ticks > 600)
                {
                    // Something went wrong: the dialog is closed so that the test ends.
                    timer.Stop();
                    form.Close();
                    return;
                }
                ConflictUIBase conflict = form.Controls.OfType<ConflictUIBase>().FirstOrDefault(c => c.Visible);
                Button close = (Button)form.Controls.Find("uxCancel", true)[0];
                if (conflict != null && conflict.Tag == null)
                {
                    conflict.Tag = "shown";
                }
                else if (conflict != null)
                {
                    answer(conflict);
                }
                else if (close.Text == "Close")
                {
                    timer.Stop();
                    finished(form);
                    close.PerformClick();
                }
            };
            timer.Start();
            return timer;
        }

        public static void Click(Control parent, string name)
        {
            Control control = parent.Controls.Find(name, true)[0];
            if (control is Button button)
            {
                button.PerformClick();
            }
        }
    }

    /// <summary>
    /// The session add-in as the designer runs it with its window (not silent).
    /// </summary>
    internal sealed class DialogSessionUpdateAddIn : QFSessionUpdateAddIn
    {
        /// <summary>An iterative update queued before the session's own.</summary>
        public UpdaterBase FirstUpdate { get; set; }

        protected override bool ShowUpdaterDialog
        {
            get { return true; }
        }

        protected override void OnExecute(UpdateContext context)
        {
            try
            {
                if (FirstUpdate != null)
                {
                    context.QueueUpdate(Item, FirstUpdate, UpdatePass.IterativeUpdate);
                }
                base.OnExecute(context);
            }
            finally
            {
                UpdaterScenario.WorkerDone.Set();
            }
        }
    }

    internal sealed class DialogClassUpdaterAddIn : QF8DocumentClassUpdaterAddIn
    {
        protected override bool ShowUpdaterDialog
        {
            get { return true; }
        }

        protected override void OnExecute(UpdateContext context)
        {
            try
            {
                base.OnExecute(context);
            }
            finally
            {
                UpdaterScenario.WorkerDone.Set();
            }
        }
    }
}
