/*
 * Runs the metadata updater add-ins and the UpdateContext through UpdaterScenario, then checks the
 * class, document, log files, mail and order of updates that result. Every test builds a scenario
 * first, even where it uses nothing else from it, because the constructor sets the host to silent
 * and writes the shared add-in settings back to their known values. Dialog tests start an
 * AnswerDialog timer before calling Run: Run blocks while the updater dialog is up, and the
 * timer's ticks answer the conflict panels and close the window. The pass-order tests skip the
 * add-ins, queue Recorder updaters on an UpdateContext, and read the list those updaters append
 * to.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using Obnevio.BatchProcessor;
using Obnevio.BatchProcessor.ComponentModel;
using Obnevio.BatchProcessor.UI;
using Obnevio.QuickFields.ComponentModel;
using Obnevio.QuickFields.MetadataUpdater;
using Obnevio.QuickFields.MetadataUpdater.Conflicts;
using Obnevio.QuickFields.MetadataUpdater.Items;
using Obnevio.QuickFields.MetadataUpdater.Options;
using Obnevio.QuickFields.MetadataUpdater.UI;
using Obnevio.QuickFields.MetadataUpdater.Updaters.LFSO90;
using Obnevio.UI;
using Xunit;
using ComponentFieldType = Obnevio.ComponentModel.FieldType;

namespace Obnevio.QuickFields.Tests.MetadataUpdater
{
    /// <summary>
    /// The updater add-ins (005) run as the designer runs them, against the repository stand-in. One class: the
    /// tests share the designer's settings and run one after the other, and alone (their modal dialogs and
    /// the other tests' windows would share Mono's one WinForms driver).
    /// </summary>
    [Collection("MetadataUpdater")]
    public class UpdaterTests
    {
        /// <summary>
        /// Sorting the names makes each assertion independent of collection order; for example,
        /// additional fields {"Vendor Name", "Memo"} become {"Memo", "Vendor Name"}.
        /// </summary>
        private static string[] Names(IEnumerable<ObnevioItemProperties> items)
        {
            return items.Select(i => i.Name).OrderBy(n => n).ToArray();
        }

        [Fact]
        public void SessionOpenResyncsClassTagsVolumeAndDocuments()
        {
            var scenario = new UpdaterScenario();
            QF8DocumentClass invoice = scenario.Invoice;

            // Nothing has been updated yet, so this first session-open run is expected to do the
            // full update. The later checks on "IsModified", "Cancelled" and
            // "SessionMetadataUpdatedAt" depend on it.
            AddinExecutionContext opened = UpdaterScenario.Run(new QFSessionUpdateAddIn(), scenario.Session, AddInExecutionSource.SessionOpen);

            // Template fields follow the repository: renamed, retyped, resized, one added; the field taken off the
            // template is kept as an additional field (nobody answered the conflict).
            Assert.Equal(new[] { "Invoice Number", "Vendor Name", "Due Date" }, invoice.Template.Fields.Select(f => f.Name));
            // The design-time Size of 10 is replaced by the store's Length of 20 for field id 11.
            Assert.Equal(20, invoice.Template.Fields[0].Size);
            FieldProperties vendor = invoice.Template.Fields[1];
            // Field 12 was ShortAlpha at design time. The store now holds it as a List with ACME
            // and Globex, so the class gets a SelectionList with those values.
            Assert.Equal(ComponentFieldType.SelectionList, vendor.Type);
            Assert.Equal(new[] { "ACME", "Globex" }, vendor.ListValues);
            // The field is matched by id 12, and OriginalItem still carries the name it had at
            // design time.
            Assert.Equal("Vendor", vendor.OriginalItem.Name);
            // Memo (id 14) is still in the store but is not on template 5, so it stays on the
            // class as an additional field.
            Assert.Equal(new[] { "Memo" }, Names(invoice.Fields.AdditionalFields));
            // Fields holds template fields and additional fields together: the 3 template fields
            // plus Memo make 4 names.
            Assert.Equal(new[] { "Due Date", "Invoice Number", "Memo", "Vendor Name" }, Names(invoice.Fields.Fields));

            // Tags: Approved became a security tag and stays applied, Paid is new, Obsolete is gone.
            Tags tags = invoice.DocumentProperties.Tags;
            // Obsolete (id 23) is not among the store's tags, so it is dropped. Paid (id 22)
            // exists only in the store, so it is added.
            Assert.Equal(new[] { "Approved", "Paid" }, Names(tags.Definitions));
            Assert.Equal(TagType.SecurityTag, tags.Definitions.Single(t => t.Name == "Approved").TagType);
            // The value "checked" that AddClass set on Approved survives the change of tag type.
            Assert.Equal("checked", tags.TagValueStore["Approved"]);
            Assert.Equal(1, invoice.Volume.Id);

            // The document was loaded against the new class and saved.
            Assert.Equal(new object[] { "ACME" }, scenario.Document.Fields.FieldValueStore["Vendor Name"]);
            // The document's value moves from the old key "Vendor" to "Vendor Name", and the old
            // key no longer returns a value.
            Assert.Null(scenario.Document.Fields.FieldValueStore["Vendor"]);
            // Memo's value stays on the document because Memo stays an additional field.
            Assert.Equal(new object[] { "rush" }, scenario.Document.Fields.FieldValueStore["Memo"]);
            Assert.False(scenario.Document.Tags.TagValueStore.ContainsTag("Obsolete"));
            Assert.True(scenario.Document.Tags.TagValueStore.ContainsTag("Approved"));

            Assert.Equal(true, opened.Properties["IsModified"]);
            Assert.Equal(false, opened.Properties["Cancelled"]);
            Assert.Contains(scenario.Session, scenario.Session.ModifiedItems);
            Assert.True(scenario.Session.OtherProperties.ContainsKey("SessionMetadataUpdatedAt"));

            // Updated today: opening again skips it, forcing runs it.
            AddinExecutionContext again = UpdaterScenario.Run(new QFSessionUpdateAddIn(), scenario.Session, AddInExecutionSource.SessionOpen);
            // An absent "Cancelled" property means the add-in skipped the update entirely. A value
            // of false means it ran and was not cancelled.
            Assert.False(again.Properties.ContainsKey("Cancelled"));
            // Passing force as true sets "ForceUpdate" in the context, which overrides the
            // once-a-day skip.
            AddinExecutionContext forced = UpdaterScenario.Run(new QFSessionUpdateAddIn(), scenario.Session, AddInExecutionSource.SessionOpen, true);
            Assert.Equal(false, forced.Properties["Cancelled"]);

            // The settings: not on session open; once a day off runs it again.
            var settings = new BaseAddInSettings();
            // A new BaseAddInSettings works on the same stored settings the scenario wrote, so
            // these changes reach the next Run.
            settings.UpdateOnceADay = false;
            settings.RunUpdateWhenSessionOpens = false;
            // With RunUpdateWhenSessionOpens off, a session-open run does no update, even though
            // once-a-day is off as well.
            Assert.False(UpdaterScenario.Run(new QFSessionUpdateAddIn(), scenario.Session, AddInExecutionSource.SessionOpen).Properties.ContainsKey("Cancelled"));
            settings.RunUpdateWhenSessionOpens = true;
            // With session-open updates back on and once-a-day still off, the same session updates
            // again on the same day.
            Assert.True(UpdaterScenario.Run(new QFSessionUpdateAddIn(), scenario.Session, AddInExecutionSource.SessionOpen).Properties.ContainsKey("Cancelled"));
        }

        [Fact]
        public void MigrationRunsAfterLoadingAndFindsTheServerOfTheRepository()
        {
            var scenario = new UpdaterScenario();
            // The store was created under scenario.Server, so this profile names a server the
            // store does not have.
            scenario.Invoice.Profile.Server = "RetiredServer";

            // When the source is SessionOpen, the migration add-in is expected to change nothing:
            // both the server and the design-time field name stay as they were.
            UpdaterScenario.Run(new QFSessionMigrationAddIn(), scenario.Session, AddInExecutionSource.SessionOpen);
            Assert.Equal("RetiredServer", scenario.Invoice.Profile.Server);
            Assert.Equal("Vendor", scenario.Invoice.Template.Fields[1].Name);

            // Under PostDeserialize the migration runs. It takes the repository's server from the
            // store and then brings the template up to date.
            AddinExecutionContext migrated = UpdaterScenario.Run(new QFSessionMigrationAddIn(), scenario.Session, AddInExecutionSource.PostDeserialize);
            Assert.Equal(scenario.Server, scenario.Invoice.Profile.Server);
            Assert.Equal(new[] { "Invoice Number", "Vendor Name", "Due Date" }, scenario.Invoice.Template.Fields.Select(f => f.Name));
            Assert.Equal(false, migrated.Properties["Cancelled"]);
        }

        [Fact]
        public void ClassWhoseTemplateIsGoneKeepsItsFieldsAsAdditionalFields()
        {
            var scenario = new UpdaterScenario();
            // Template 99 "Gone" matches neither store template (ids 5 and 6) by id or by name.
            QF8DocumentClass old = scenario.AddClass("Old", 2, 99, "Gone");

            // This add-in shows no dialog, so the template-not-found conflict goes unanswered.
            AddinExecutionContext context = UpdaterScenario.Run(new QF8DocumentClassUpdaterAddIn(), old, AddInExecutionSource.Request);

            // Not found by id nor by name and nobody chose another: the template is dropped, its fields stay as
            // additional fields, brought up to date from the repository.
            Assert.True(old.Template.IsEmptyTemplate);
            Assert.Empty(old.Template.Fields);
            Assert.Empty(old.Repository.LongTermTemplates);
            // All three design-time fields become additional fields. Field 12 arrives under its
            // store name, Vendor Name.
            Assert.Equal(new[] { "Invoice Number", "Memo", "Vendor Name" }, Names(old.Fields.AdditionalFields));
            Assert.Equal(false, context.Properties["Cancelled"]);
            // Only the class passed to the add-in is updated; Invoice still has its design-time
            // name "Vendor".
            Assert.Equal("Vendor", scenario.Invoice.Template.Fields[1].Name);
        }

        [Fact]
        public void ClassesUpdaterUpdatesEachClassOfTheList()
        {
            var scenario = new UpdaterScenario();
            // Receipt's store template (id 6) holds only Invoice Number.
            QF8DocumentClass receipt = scenario.AddClass("Receipt", 2, 6, "Receipt");

            // The classes add-in takes the whole list as its item and updates each class in it.
            UpdaterScenario.Run(new QF8DocumentClassesUpdaterAddIn(), new List<QFDocumentClass> { scenario.Invoice, receipt }, AddInExecutionSource.Request);

            Assert.Equal(new[] { "Invoice Number", "Vendor Name", "Due Date" }, scenario.Invoice.Template.Fields.Select(f => f.Name));
            Assert.Equal(new[] { "Invoice Number" }, receipt.Template.Fields.Select(f => f.Name));
            // Receipt's design-time template also had Vendor and Memo, which are not on template
            // 6. Both are kept as additional fields, and Vendor is renamed.
            Assert.Equal(new[] { "Memo", "Vendor Name" }, Names(receipt.Fields.AdditionalFields));
        }

        [Fact]
        public void DialogShowsTheLogAndTheUserDropsTheRemovedField()
        {
            var scenario = new UpdaterScenario();
            var conflicts = new List<string>();
            string log = null;
            string updates = null;
            // The timer has to exist before Run, because Run does not return until the modal
            // dialog closes. Disposing it afterwards stops its ticks.
            using (UpdaterScenario.AnswerDialog(conflict =>
            {
                conflicts.Add(conflict.GetType().Name + ": " + conflict.ConflictMessage);
                // In the removed-field panel, the first row of uxTemplateInfo names Memo. The test
                // clears that row's first cell before resolving, and Memo is then gone from the
                // class and the document.
                DataGridView fields = (DataGridView)conflict.Controls.Find("uxTemplateInfo", true)[0];
                Assert.Equal("Memo", fields.Rows[0].Cells[1].Value);
                fields.Rows[0].Cells[0].Value = false;
                UpdaterScenario.Click(conflict, "uxResolve");
            }, form =>
            {
                // The log and the update count are read in the finished callback, which runs
                // before the test clicks the Close button.
                log = ((OutputView2)form.Controls.Find("uxOutputView", true)[0]).Text;
                updates = form.Controls.Find("uxTotalUpdates", true)[0].Text;
            }))
            {
                AddinExecutionContext context = UpdaterScenario.Run(new DialogSessionUpdateAddIn(), scenario.Session, AddInExecutionSource.SessionOpen);
                Assert.Equal(false, context.Properties["Cancelled"]);
            }

            // Memo is the only mismatch needing an answer, so exactly one conflict panel is shown.
            Assert.Equal(new[] { "RemovedFromTemplateConflict: Fields were removed from the template." }, conflicts);
            Assert.Empty(scenario.Invoice.Fields.AdditionalFields);
            Assert.Null(scenario.Document.Fields.FieldValueStore["Memo"]);
            Assert.Contains("Updating the session 'Invoices'.", log);
            Assert.Contains("The tag was changed to a security tag.", log);
            // uxTotalUpdates shows a count, and a full session update is expected to make more
            // than 10 updates.
            Assert.True(int.Parse(updates) > 10);
        }

        // An update that throws on the dialog's worker thread is logged and finishes the dialog, not the process.
        [Fact]
        public void AnUpdateFailingBehindTheDialogIsLoggedAndClosesIt()
        {
            var scenario = new UpdaterScenario();
            // The failing Recorder is queued through FirstUpdate in the IterativeUpdate pass,
            // ahead of the session's own update.
            var failing = new Recorder(new List<string>(), c => { throw new InvalidOperationException("broken"); }, true);

            // No AnswerDialog timer is running here, so nothing clicks in the dialog while this
            // runs.
            UpdaterScenario.Run(new DialogSessionUpdateAddIn { FirstUpdate = failing }, scenario.Session, AddInExecutionSource.SessionOpen);

            // Single asserts that exactly one log file was written, and that it holds the
            // exception's message.
            Assert.Contains("broken", File.ReadAllText(scenario.LogFiles().Single()));
        }

        [Fact]
        public void TemplateNotFoundIsAnsweredWithAnotherTemplate()
        {
            var scenario = new UpdaterScenario();
            QF8DocumentClass old = scenario.AddClass("Old", 2, 99, "Gone");
            var conflicts = new List<string>();
            using (UpdaterScenario.AnswerDialog(conflict =>
            {
                conflicts.Add(conflict.GetType().Name);
                if (conflict is TemplateNotFoundConflict)
                {
                    // LoadData fills the combo box before the test picks the store's "Invoice"
                    // template from it.
                    ComboBoxEx templates = (ComboBoxEx)conflict.Controls.Find("uxTemplateCombo", true)[0];
                    templates.LoadData();
                    templates.SelectedItem = templates.Items.Cast<object>().Single(i => i.ToString() == "Invoice");
                    DataGridView fields = (DataGridView)conflict.Controls.Find("uxTemplateInfo", true)[0];
                    // After that choice, the template grid is expected to list three rows.
                    Assert.Equal(3, fields.Rows.Count);
                }
                // Each panel, whatever its type, is resolved with the choices shown in it.
                UpdaterScenario.Click(conflict, "uxResolve");
            }, form => { }))
            {
                UpdaterScenario.Run(new DialogClassUpdaterAddIn(), old, AddInExecutionSource.Request);
            }

            // Once Invoice is chosen, Memo is not on it, so a removed-field conflict follows.
            // Resolving that panel without unchecking keeps Memo.
            Assert.Equal(new[] { "TemplateNotFoundConflict", "RemovedFromTemplateConflict" }, conflicts);
            Assert.Equal("Invoice", old.Template.Name);
            // Id 5 comes from the store's template named Invoice, not from the class's design-time
            // id 99.
            Assert.Equal(5, old.Template.Id);
            Assert.Equal(new[] { "Invoice Number", "Vendor Name", "Due Date" }, old.Template.Fields.Select(f => f.Name));
            Assert.Equal(new[] { "Memo" }, Names(old.Fields.AdditionalFields));
        }

        [Fact]
        public void ConnectionAndVolumeConflictsAreResolvedInTheirPanels()
        {
            var scenario = new UpdaterScenario();
            // The store's admin user has the password "secret", so this profile fails to connect
            // and raises the connection conflict first.
            scenario.Invoice.Profile.Password = new SecureString("wrong");
            // The scenario built the class with the volume "DEFAULT"; the update is expected to
            // find no volume named "ARCHIVE".
            scenario.Invoice.Volume.Name = "ARCHIVE";
            var conflicts = new List<string>();
            using (UpdaterScenario.AnswerDialog(conflict =>
            {
                conflicts.Add(conflict.GetType().Name);
                // The connection conflict is matched by its type name string; the other panels are
                // matched with is.
                if (conflict.GetType().Name == "ConnectionProfileConflict")
                {
                    // The user types the right password and validates: Resolve is offered only then.
                    CompactRepositoryInfo profile = (CompactRepositoryInfo)conflict.Controls.Find("uxRepoInfo", true)[0];
                    Assert.Equal(scenario.Server, profile.Controls.Find("uxServer", true)[0].Text);
                    profile.Controls.Find("uxPassword", true)[0].Text = "secret";
                    // Validate has to run before IsValid is read. If the check fails,
                    // ValidationError is passed as the assertion message.
                    profile.Validate();
                    Assert.True(profile.IsValid, profile.ValidationError);
                }
                else if (conflict is VolumeNotFoundConflict)
                {
                    ComboBoxEx volumes = (ComboBoxEx)conflict.Controls.Find("uxVolumeCombo", true)[0];
                    volumes.LoadData();
                    volumes.SelectedItem = volumes.Items.Cast<object>().Single(i => i.ToString() == "DEFAULT");
                }
                UpdaterScenario.Click(conflict, "uxResolve");
            }, form => { }))
            {
                UpdaterScenario.Run(new DialogClassUpdaterAddIn(), scenario.Invoice, AddInExecutionSource.Request);
            }

            // The conflicts come in order: connection first, then the template's removed field,
            // then the volume.
            Assert.Equal(new[] { "ConnectionProfileConflict", "RemovedFromTemplateConflict", "VolumeNotFoundConflict" }, conflicts);
            // Decrypt returns the password typed into the panel, so the resolved profile is what
            // the class now stores.
            Assert.Equal("secret", scenario.Invoice.Profile.Password.Decrypt());
            Assert.Equal("Vendor Name", scenario.Invoice.Template.Fields[1].Name);
            Assert.Equal("DEFAULT", scenario.Invoice.Volume.Name);
            // After the panel's choice, the volume is expected to carry the repository's id for
            // DEFAULT.
            Assert.Equal(1, scenario.Invoice.Volume.Id);
        }

        [Fact]
        public void OptionsPagesSaveTheUpdaterSettings()
        {
            new UpdaterScenario();
            using (var general = new GeneralUpdateOptions())
            using (var email = new EmailUpdateOptions())
            {
                general.ShowPage();
                CheckBox runWhenOpen = (CheckBox)general.Controls.Find("uxRunWhenOpen", true)[0];
                // The scenario saved RunUpdateWhenSessionOpens as true, so the page loads with the
                // box checked.
                Assert.True(runWhenOpen.Checked, "loaded");
                runWhenOpen.Checked = false;
                // Changing the checkbox marks the page dirty before anything is applied.
                Assert.True(general.IsDirty, "dirty");
                general.ApplyChanges();
                // A new settings object reads what ApplyChanges saved.
                Assert.False(new BaseAddInSettings().RunUpdateWhenSessionOpens);

                // The e-mail page edits the saved settings the add-ins read.
                email.ShowPage();
                ((CheckBox)email.Controls.Find("uxEmailUpdateLog", true)[0]).Checked = true;
                ((LfTextBox)email.Controls.Find("uxToList", true)[0]).Text = "clerk@example.com";
                email.ApplyChanges();
                var saved = new Obnevio.QuickFields.MetadataUpdater.EmailLogSettings();
                Assert.True(saved.EmailUpdateLog, "email");
                Assert.Equal("clerk@example.com", saved.ToList);
                // E-mailing is switched back off so later tests do not try to send the log.
                saved.EmailUpdateLog = false;

                // With e-mailing off, a page shown and applied keeps the stored recipients and conditions.
                saved.OnlyIfConflict = true;
                using (var again = new EmailUpdateOptions())
                {
                    again.ShowPage();
                    again.ApplyChanges();
                }
                Assert.Equal("clerk@example.com", saved.ToList);
                Assert.True(saved.OnlyIfConflict, "condition");
                // Reset, because the scenario constructor resets only EmailUpdateLog among the
                // e-mail settings.
                saved.OnlyIfConflict = false;
            }
        }

        [Fact]
        public void UpdateLogIsWrittenToTheChosenFolderAndOldLogsAreCleaned()
        {
            var scenario = new UpdaterScenario();
            // This replaces the scenario's "UpdateLogs" subfolder, so the log goes to "Logs"
            // instead.
            new BaseAddInSettings().UniqueDirectory = "Logs";
            string folder = Path.Combine(scenario.LogFolder, "Logs");
            Directory.CreateDirectory(folder);
            string old = Path.Combine(folder, "old.log");
            File.WriteAllText(old, "old");
            // Thirty days is older than the scenario's TimeToLiveInDays of 7, and CleanUpdateLogs
            // is on, so the run should delete this file.
            File.SetLastWriteTime(old, DateTime.Now.AddDays(-30));

            UpdaterScenario.Run(new QFSessionUpdateAddIn(), scenario.Session, AddInExecutionSource.SessionOpen);

            // Single asserts that the run left exactly one log file in the folder, since the old
            // one was deleted.
            string log = File.ReadAllText(Directory.GetFiles(folder, "*.log").Single());
            Assert.False(File.Exists(old));
            Assert.Contains("Updating the session 'Invoices'.", log);
            Assert.Contains("Name changed from 'Vendor' to 'Vendor Name'.", log);
            Assert.Contains("Fields were removed from the template.", log);
            // LogFiles looks under "UpdateLogs", which stays empty because this run wrote under
            // "Logs".
            Assert.Empty(scenario.LogFiles());
        }

        [Fact]
        public void LogIsMailedOnlyWhenTheUpdateHadConflicts()
        {
            var scenario = new UpdaterScenario();
            // The subject template's %(SessionName) is expected to become "Invoices", the name of
            // the session made current here.
            BPManager.Instance.CurrentSession = scenario.Session;
            var email = new Obnevio.QuickFields.MetadataUpdater.EmailLogSettings();
            email.EmailUpdateLog = true;
            email.OnlyIfConflict = true;
            email.ToList = "clerk@example.com";
            email.EmailSubject = "Updated %(SessionName)";
            email.EmailBody = "See the log.";
            try
            {
                using (var smtp = new SmtpSink(25251))
                {
                    UpdaterScenario.Run(new QFSessionUpdateAddIn(), scenario.Session, AddInExecutionSource.SessionOpen);
                    string mail = smtp.Messages.Single();
                    Assert.Contains("Subject: Updated Invoices", mail);
                    Assert.Contains("clerk@example.com", mail);
                    // The mail is expected to name the log file the first run wrote.
                    Assert.Contains(Path.GetFileName(Directory.GetFiles(Path.Combine(scenario.LogFolder, "UpdateLogs"), "*.log").Single()), mail);

                    // Run again: nothing conflicts any more, so nothing is mailed.
                    UpdaterScenario.Run(new QFSessionUpdateAddIn(), scenario.Session, AddInExecutionSource.SessionOpen, true);
                    Assert.Single(smtp.Messages);

                    // Only if unattended: this run shows no dialog, so it is mailed.
                    email.OnlyIfConflict = false;
                    email.OnlyIfUnattended = true;
                    // The non-dialog add-in counts as unattended, so this run is mailed without
                    // any conflict.
                    UpdaterScenario.Run(new QFSessionUpdateAddIn(), scenario.Session, AddInExecutionSource.SessionOpen, true);
                    Assert.Equal(2, smtp.Messages.Count);
                }
            }
            finally
            {
                // These run in finally so that a failed assertion does not leave e-mailing on, or
                // a current session set, for later tests.
                email.EmailUpdateLog = false;
                email.OnlyIfUnattended = false;
                BPManager.Instance.CurrentSession = null;
            }
        }

        [Fact]
        public void PassesRunInOrderAndAFailingUpdaterDoesNotStopTheOthers()
        {
            // The scenario is built only for its host and settings; the queue below uses none of
            // its items.
            new UpdaterScenario();
            var ran = new List<string>();
            // The context is built and run directly, with no add-in and no dialog.
            var context = new UpdateContext(null);
            context.QueueUpdate("c", new Recorder(ran, null), UpdatePass.Pass3);
            context.QueueUpdate("a", new Recorder(ran, c => c.QueueUpdate("b", new Recorder(ran, null), UpdatePass.Pass2)), UpdatePass.Pass1);
            context.QueueUpdate("x", new Recorder(ran, c => { throw new InvalidOperationException("broken"); }), UpdatePass.Pass1);
            context.QueueUpdate("i", new Recorder(ran, c => c.QueueUpdate("a2", new Recorder(ran, null), UpdatePass.Pass1), true), UpdatePass.IterativeUpdate);
            context.QueueUpdate("j", new Recorder(ran, null, true), UpdatePass.IterativeUpdate);
            bool finished = false;
            context.UpdateFinished += (s, e) => finished = true;

            // RunUpdates is expected to return false for this queue.
            Assert.False(context.RunUpdates());

            // Trace: the first iterative update "i" runs first and queues a2 into Pass1. Pass1
            // then runs a and x in queue order, goes on past x's exception, and runs a2 at its
            // end. Pass2 runs b, which a queued. Pass3 runs c. The second iterative update "j"
            // comes last.
            Assert.Equal(new[] { "i", "a@Pass1", "x@Pass1", "a2@Pass1", "b@Pass2", "c@Pass3", "j" }, ran);
            // UpdateFinished is raised even though one updater threw.
            Assert.True(finished);
        }

        [Fact]
        public void AnUpdaterRunInPlaceAfterAFailingUpdaterRunsOnce()
        {
            new UpdaterScenario();
            var ran = new List<string>();
            var context = new UpdateContext(null);
            context.QueueUpdate("x", new Recorder(ran, c => { throw new InvalidOperationException("broken"); }), UpdatePass.Pass1);
            // RunUpdateInPlace runs z immediately, inside y, while Pass1 is current.
            context.QueueUpdate("y", new Recorder(ran, c => c.RunUpdateInPlace("z", new Recorder(ran, null))), UpdatePass.Pass1);

            context.RunUpdates();

            // z is recorded once, after y, with no second run after x's failure.
            Assert.Equal(new[] { "x@Pass1", "y@Pass1", "z@Pass1" }, ran);
        }

        [Fact]
        public void FieldValuesGoBackToTheirFieldsAndOnlyTheRestConflict()
        {
            var scenario = new UpdaterScenario();
            QFFields fields = scenario.Invoice.Fields;
            fields.SetFieldValue("Invoice Number", new object[] { "INV-1" });
            // "Gone" is not a field of the class, so this value has no field to return to.
            fields.SetFieldValue("Gone", new object[] { "old" });
            var conflicts = new List<string>();
            var context = new UpdateContext(null);
            // The handler collects each conflict's message where a dialog would otherwise answer
            // it.
            context.Conflict += (s, e) => conflicts.Add(e.Request.ConflictMessage);
            context.QueueUpdate(fields, new FieldValueStoreUpdater(), UpdatePass.Pass1);

            context.RunUpdates();

            // The value of the existing field Invoice Number stays where it is and raises no
            // conflict.
            Assert.Equal(new object[] { "INV-1" }, fields.GetFieldValue("Invoice Number"));
            Assert.Equal(new[] { "The value of the field 'Gone' has no field to go to." }, conflicts);
        }

        /// <summary>
        /// Recorder is a minimal updater: it appends an entry to the shared list, then runs its
        /// optional action against the context.
        /// </summary>
        private sealed class Recorder : UpdaterBase
        {
            private readonly List<string> ran;
            private readonly Action<UpdateContext> action;

            /// <summary>
            /// When true, the entry leaves out the pass name, which marks an updater queued as an
            /// iterative update.
            /// </summary>
            private readonly bool queuedIterative;

            public Recorder(List<string> ran, Action<UpdateContext> action, bool queuedIterative = false)
            {
                this.ran = ran;
                this.action = action;
                this.queuedIterative = queuedIterative;
            }

            protected override void OnRunUpdate()
            {
                // Iterative updates run between the passes, so only the passes' items show their pass.
                ran.Add(Context.ItemToUpdate + (Context.CurrentUpdater == this && queuedIterative ? string.Empty : "@" + Context.CurrentUpdatePass));
                // A null action only records the run.
                action?.Invoke(Context);
            }
        }
    }

    /// <summary>
    /// DisableParallelization keeps xUnit from running this collection at the same time as any
    /// other collection.
    /// </summary>
    [CollectionDefinition("MetadataUpdater", DisableParallelization = true)]
    public class MetadataUpdaterCollection
    {
    }
}
