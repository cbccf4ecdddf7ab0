/*
 * Runs the repository capture engine (ScannerType.Obnevio_Capture) against a TestRepository and
 * drives its settings dialog view models. Two tests check that MoveAction post-processing groups
 * in POSTPROCESSINGXML move repository entries: one through the engine's Info callbacks, one
 * through a whole scan started by ScanningService. The others check that engine properties reach
 * the document content, retrieval limits and post-processing pages through a
 * ShowLFCESettingsNotification and come back under the engine's names. A page's values reach the
 * notification's settings only after its ApplySettings runs. Each test builds its own repository,
 * event aggregator and batch folder, so no state passes between tests.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using Microsoft.Practices.Prism.Interactivity.InteractionRequest;
using Microsoft.Practices.Prism.PubSubEvents;
using Obnevio.QuickFields.BriviZo.Services;
using Obnevio.QuickFields.Configuration;
using Obnevio.QuickFields.Events;
using Obnevio.QuickFields.Models;
using Obnevio.QuickFields.ScanningModule;
using Obnevio.QuickFields.ScanningModule.Dialogs.LFCE;
using Obnevio.QuickFields.ScanningModule.Dialogs.LFCE.ViewModels;
using Obnevio.QuickFields.ScanningModule.Notifications;
using Obnevio.QuickFields.ScanningModule.Services;
using Obnevio.QuickFields.ScanningModule.ViewModels;
using Obnevio.QuickFields.Services;
using Obnevio.QuickFields.Tests.Repository;
using Obnevio.RepositoryAccess.Store;
using Xunit;
using ViewFieldType = Obnevio.QuickFields.ScanningModule.Dialogs.LFCE.ViewModels.FieldType;

namespace Obnevio.QuickFields.Tests.ScanningModule
{
    public class RepositoryCaptureTests
    {
        // The repository capture engine's callbacks (Info 100-104) run the post-processing groups
        // of its POSTPROCESSINGXML through 012 on the entry it names, with the tokens it set.
        [Fact]
        public void EngineCallbacksRunThePostProcessingGroupsOnTheEntry()
        {
            var repo = new TestRepository();
            // Adds a Windows-account user named after the running user and commits it before any
            // entry is stored.
            repo.Store.Data.Users.Add(new UserRecord { Name = Environment.UserName, IsWindowsAccount = true });
            repo.Store.Commit();
            // The entry's id is kept so the move can be told apart from a new entry: the moved
            // entry must keep the same id.
            repo.Storage.Store(repo.Capture("Doc", @"\In", "Invoice", new Dictionary<string, object> { { "Invoice Number", "1" } }, null, "t"));
            int id = repo.Entry(@"\In\Doc").Id;
            var batches = new BatchManager(new EventAggregator()) { RootDirectory = ScanningServiceTests.NewFolder() };
            var engine = ScanEngine.CreateEngine(ScannerType.Obnevio_Capture, batches, new LFCEPostProcessingService());
            // Initialize comes before the properties are set.
            engine.Initialize();
            engine.SetProperty("SERVER", TestRepository.Server);
            engine.SetProperty("DATABASE", repo.Name);
            // %(Batch) is filled from the Batch token set by a later callback, so the target
            // becomes \Done\B9.
            engine.SetProperty("POSTPROCESSINGXML", "<PostProcessingGroupCollection><PostProcessingGroup><EntryType>Document</EntryType><PostProcessingActions>"
                + "<PostProcess Type=\"MoveAction\"><Properties><Path>\\Done\\%(Batch)</Path></Properties></PostProcess>"
                + "</PostProcessingActions></PostProcessingGroup></PostProcessingGroupCollection>");

            // The order matters: the Batch token from 103 and the entry from 101 both come before
            // 102, after which the move is expected to be done.
            engine.Info(string.Empty, 100);
            engine.Info(string.Empty, 104);
            engine.Info("Batch:B9", 103);
            // The message is the group's entry type, then the entry id twice, separated by colons.
            engine.Info(PostProcessingGroup.Document + ":" + id + ":" + id, 101);
            engine.Info(string.Empty, 102);

            Assert.Null(repo.Entry(@"\In\Doc"));
            Assert.Equal(id, repo.Entry(@"\Done\B9\Doc").Id);
            // The property is still readable after the run and keeps the Done path.
            Assert.Contains("Done", (string)engine.GetProperty("POSTPROCESSINGXML"));
        }

        // A repository capture scan through the scanning service takes the documents of the engine's
        // folder, delivers their pages and runs the post-processing group on each entry it took.
        [Fact]
        public void ScanPostProcessesTheEntriesItTook()
        {
            var repo = new TestRepository();
            repo.Store.Data.Users.Add(new UserRecord { Name = Environment.UserName, IsWindowsAccount = true });
            repo.Store.Commit();
            // A has two pages and B one, both in \In; C sits in \Other. Scanning \In should
            // therefore yield three pages (a1, a2, b1) and leave C in place.
            repo.Storage.Store(repo.Capture("A", @"\In", "Invoice", null, null, "a1", "a2"));
            repo.Storage.Store(repo.Capture("B", @"\In", "Receipt", null, null, "b1"));
            repo.Storage.Store(repo.Capture("C", @"\Other", "Invoice", null, null, "c1"));
            var events = new EventAggregator();
            var pages = new List<Page>();
            var stopped = new ManualResetEventSlim();
            // The lock guards the list because the events may be published from a thread other
            // than the test's.
            events.GetEvent<PageScannedEvent>().Subscribe(p => { lock (pages) pages.Add(p); }, true);
            events.GetEvent<ScanningStoppedEvent>().Subscribe(o => stopped.Set(), true);
            var scanning = new ScanningService(events, new BatchManager(events) { RootDirectory = ScanningServiceTests.NewFolder() }, new LFCEPostProcessingService());
            var engine = new ScanEngineConfiguration { Type = ScannerType.Obnevio_Capture };
            engine.Properties["SERVER"] = TestRepository.Server;
            engine.Properties["DATABASE"] = repo.Name;
            engine.Properties["SEARCHFOLDER"] = @"\In";
            // %(TemplateName) sends A (Invoice) to \Done\Invoice\A and B (Receipt) to
            // \Done\Receipt\B.
            engine.Properties["POSTPROCESSINGXML"] = "<PostProcessingGroupCollection><PostProcessingGroup><EntryType>Document</EntryType><PostProcessingActions>"
                + "<PostProcess Type=\"MoveAction\"><Properties><Path>\\Done\\%(TemplateName)</Path></Properties></PostProcess>"
                + "</PostProcessingActions></PostProcessingGroup></PostProcessingGroupCollection>";
            scanning.LoadConfiguration(engine);

            scanning.StartScanning();

            // The wait gives the scan 60 seconds to publish ScanningStoppedEvent before the
            // results are checked.
            Assert.True(stopped.Wait(TimeSpan.FromSeconds(60)));
            Assert.Equal(3, pages.Count);
            // Every entry of \In was taken, so the folder is empty after the scan.
            Assert.Empty(repo.Store.GetChildren(repo.Entry(@"\In").Id));
            Assert.NotNull(repo.Entry(@"\Done\Invoice\A"));
            Assert.NotNull(repo.Entry(@"\Done\Receipt\B"));
            Assert.NotNull(repo.Entry(@"\Other\C"));
        }

        // The repository capture settings go from the engine to the dialog's pages and back under
        // the engine's names, a typed password with them; each page gets the connection made.
        [Fact]
        public void SettingsDialogCarriesTheSettingsBothWays()
        {
            var events = new EventAggregator();
            var scanning = new ScanningService(events, new BatchManager(events) { RootDirectory = ScanningServiceTests.NewFolder() }, null);
            scanning.LoadConfiguration(new ScanEngineConfiguration { Type = ScannerType.Obnevio_Capture });
            // These engine values must show up on the pages under the dialog's names,
            // ImportPDFCustomDPI and QueueLimit.
            scanning.SetScannerProperty("PDFIMAGEDPI", 150);
            scanning.SetScannerProperty("QUEUESIZE", 7);
            // The toolbar's dependencies are left null except the scanning service and the event
            // aggregator.
            var toolbar = new LfCaptureViewModel(scanning, null, events, null, null, null, null, null);
            InteractionRequestedEventArgs shown = null;
            // The raised arguments give the test the notification and the callback the dialog
            // would run on closing.
            toolbar.ShowLFCESettingsRequest.Raised += (s, e) => shown = e;

            toolbar.ShowSettingsCommand.Execute();
            var notification = (ShowLFCESettingsNotification)shown.Context;
            // All three pages share one notification and so one settings object.
            var content = new DocumentContentViewModel(notification);
            var limits = new RetrievalLimitsViewModel(notification);
            var post = new PostProcessingViewModel(notification);
            Assert.Equal(150, content.ImportPDFCustomDPI);
            Assert.Equal(7, limits.QueueLimit);
            // The connection event goes through the same aggregator the notification was built
            // from.
            events.GetEvent<SetConnectionEvent>().Publish("connection-1");
            Assert.Equal("connection-1", post.ConnectionID);
            // The content page gets no ApplySettings call, yet RETRIEVETEXT is expected true, so
            // its setter writes straight into the settings.
            content.RetrieveText = true;
            limits.IsPageLimit = true;
            limits.PageLimit = 3;
            post.AddGroupCommand.Execute();
            notification.Settings.BasicSearchPath = @"\In";
            notification.Settings.UserName = "admin";
            // The password is set as a SecureString and expected back as the plain string "secret"
            // under PASSWORD.
            notification.Settings.Password = Obnevio.QuickFields.Connection.Util.ConvertStringToSecureString("secret");
            limits.ApplySettings();
            post.ApplySettings();
            // The callback writes the settings to the engine only for a confirmed notification.
            notification.Confirmed = true;
            shown.Callback();

            Assert.Equal(true, scanning.GetScannerProperty("RETRIEVETEXT"));
            Assert.Equal(3, scanning.GetScannerProperty("PAGELIMIT"));
            // QueueLimit was loaded as 7 and never changed, so QUEUESIZE keeps 7.
            Assert.Equal(7, scanning.GetScannerProperty("QUEUESIZE"));
            Assert.Equal(@"\In", scanning.GetScannerProperty("SEARCHFOLDER"));
            Assert.Contains("PostProcessingGroup", (string)scanning.GetScannerProperty("POSTPROCESSINGXML"));
            Assert.Equal("secret", scanning.GetScannerProperty("PASSWORD"));
        }

        // The retrieval limits page shows 10 for an unset limit and writes 0 for an unchecked one;
        // a field condition offers the operators its type and multiplicity allow.
        [Fact]
        public void SettingsPagesKeepTheirRules()
        {
            var notification = new ShowLFCESettingsNotification(new EventAggregator(), null, null, null, null, null);
            // A page limit of 25 makes IsPageLimit checked; the unset document limit leaves its
            // box unchecked and shows 10.
            notification.Settings.PageLimit = 25;
            var limits = new RetrievalLimitsViewModel(notification);
            Assert.False(limits.IsDocumentLimit);
            Assert.True(limits.IsPageLimit);
            Assert.Equal(10, limits.DocumentLimit);
            // The 40 is dropped: an unchecked document limit is written as 0, and unchecking the
            // page limit turns 25 into 0 as well.
            limits.DocumentLimit = 40;
            limits.IsPageLimit = false;
            limits.ApplySettings();
            Assert.Equal(0, notification.Settings.DocumentLimit);
            Assert.Equal(0, notification.Settings.PageLimit);

            limits.IsQueueLimit = true;
            limits.QueueLimit = 5;
            limits.ApplySettings();
            Assert.Equal(5, notification.Settings.QueueLimit);

            // A single-valued string field offers text operators such as BeginsWith and Equal but
            // not HasAllValues.
            var text = new FieldCriteriaViewModel("Vendor", Obnevio.ConditionOperator.Equal, ViewFieldType.String, false, null);
            Assert.Contains(Obnevio.ConditionOperator.BeginsWith, text.AvailableOperators);
            Assert.Contains(Obnevio.ConditionOperator.Equal, text.AvailableOperators);
            Assert.DoesNotContain(Obnevio.ConditionOperator.HasAllValues, text.AvailableOperators);
            // A multi-valued numeric field offers HasAllValues and neither Equal nor Contains.
            var amounts = new FieldCriteriaViewModel("Amounts", Obnevio.ConditionOperator.GreaterThan, ViewFieldType.Numeric, true, null);
            Assert.Contains(Obnevio.ConditionOperator.HasAllValues, amounts.AvailableOperators);
            Assert.DoesNotContain(Obnevio.ConditionOperator.Equal, amounts.AvailableOperators);
            Assert.DoesNotContain(Obnevio.ConditionOperator.Contains, amounts.AvailableOperators);
        }

        // The post-processing page reads back what it wrote: a group without actions and an
        // assign-fields action without fields; an action of an unknown type is passed over.
        [Fact]
        public void PostProcessingSettingsReadBackWhatThePageWrote()
        {
            var events = new EventAggregator();
            var notification = new ShowLFCESettingsNotification(events, null, null, null, null, null);
            var post = new PostProcessingViewModel(notification);
            // Two groups; only the second gets an action, an assign-fields action with no fields.
            post.AddGroupCommand.Execute();
            post.AddGroupCommand.Execute();
            post.ActionGroups[1].AddAction(new AssignFieldsViewModel(null, null, events));
            post.ApplySettings();

            // A new page built on the same notification reads the XML that ApplySettings wrote.
            var reloaded = new PostProcessingViewModel(notification);
            Assert.Equal(2, reloaded.ActionGroups.Count);
            Assert.Empty(reloaded.ActionGroups[0].Actions);
            Assert.Empty(Assert.IsType<AssignFieldsViewModel>(Assert.Single(reloaded.ActionGroups[1].Actions)).Fields);

            // CopyAction is expected to be passed over, leaving only the DeleteAction.
            notification.Settings.PostProcessingXML = "<PostProcessingGroupCollection><PostProcessingGroup><EntryType>Document</EntryType><PostProcessingActions>"
                + "<PostProcess Type=\"CopyAction\"><Properties /></PostProcess><PostProcess Type=\"DeleteAction\"><Properties /></PostProcess>"
                + "</PostProcessingActions></PostProcessingGroup></PostProcessingGroupCollection>";
            // Loading runs on a task with a 30-second limit, so a load that never ends fails the
            // test rather than hanging it.
            var load = Task.Run(() => new PostProcessingViewModel(notification));
            Assert.True(load.Wait(TimeSpan.FromSeconds(30)), "Loading an unknown action never ended.");
            Assert.IsType<DeleteActionViewModel>(Assert.Single(Assert.Single(load.Result.ActionGroups).Actions));
        }

        // A limit checked with the starting value the page shows stores that value.
        [Fact]
        public void ACheckedLimitKeepsTheValueShown()
        {
            var notification = new ShowLFCESettingsNotification(new EventAggregator(), null, null, null, null, null);
            var limits = new RetrievalLimitsViewModel(notification);
            // Only the box is checked; the stored limit is the 10 the page showed.
            limits.IsDocumentLimit = true;
            limits.ApplySettings();
            Assert.Equal(10, notification.Settings.DocumentLimit);
        }
    }
}
