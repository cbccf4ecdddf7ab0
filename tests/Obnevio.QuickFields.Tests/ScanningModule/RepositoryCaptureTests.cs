using System;
using System.Collections.Generic;
using Microsoft.Practices.Prism.PubSubEvents;
using Obnevio.QuickFields.BriviZo.Services;
using Obnevio.QuickFields.Models;
using Obnevio.QuickFields.ScanningModule;
using Obnevio.QuickFields.ScanningModule.Dialogs.LFCE.ViewModels;
using Obnevio.QuickFields.ScanningModule.Notifications;
using Obnevio.QuickFields.Services;
using Obnevio.QuickFields.Tests.Repository;
using Obnevio.RepositoryAccess.Store;
using Xunit;
using ViewFieldType = Obnevio.QuickFields.ScanningModule.Dialogs.LFCE.ViewModels.FieldType;

namespace Obnevio.QuickFields.Tests.ScanningModule
{
    public class RepositoryCaptureTests
    {
        // SM2: the repository capture engine's callbacks (Info 100-104) run the post-processing groups
        // of its POSTPROCESSINGXML through 012 on the entry it names, with the tokens it set.
        [Fact]
        public void EngineCallbacksRunThePostProcessingGroupsOnTheEntry()
        {
            var repo = new TestRepository();
            repo.Store.Data.Users.Add(new UserRecord { Name = Environment.UserName, IsWindowsAccount = true });
            repo.Store.Commit();
            repo.Storage.Store(repo.Capture("Doc", @"\In", "Invoice", new Dictionary<string, object> { { "Invoice Number", "1" } }, null, "t"));
            int id = repo.Entry(@"\In\Doc").Id;
            var batches = new BatchManager(new EventAggregator()) { RootDirectory = ScanningServiceTests.NewFolder() };
            var engine = ScanEngine.CreateEngine(ScannerType.Obnevio_Capture, batches, new LFCEPostProcessingService());
            engine.Initialize();
            engine.SetProperty("SERVER", TestRepository.Server);
            engine.SetProperty("DATABASE", repo.Name);
            engine.SetProperty("POSTPROCESSINGXML", "<PostProcessingGroupCollection><PostProcessingGroup><EntryType>Document</EntryType><PostProcessingActions>"
                + "<PostProcess Type=\"MoveAction\"><Properties><Path>\\Done\\%(Batch)</Path></Properties></PostProcess>"
                + "</PostProcessingActions></PostProcessingGroup></PostProcessingGroupCollection>");

            engine.Info(string.Empty, 100);
            engine.Info(string.Empty, 104);
            engine.Info("Batch:B9", 103);
            engine.Info(PostProcessingGroup.Document + ":" + id + ":" + id, 101);
            engine.Info(string.Empty, 102);

            Assert.Null(repo.Entry(@"\In\Doc"));
            Assert.Equal(id, repo.Entry(@"\Done\B9\Doc").Id);
            Assert.Contains("Done", (string)engine.GetProperty("POSTPROCESSINGXML"));
        }

        // SM5: the retrieval limits page shows 10 for an unset limit and writes 0 for an unchecked one;
        // a field condition offers the operators its type and multiplicity allow.
        [Fact]
        public void SettingsPagesKeepTheirRules()
        {
            var notification = new ShowLFCESettingsNotification(new EventAggregator(), null, null, null, null, null);
            notification.Settings.PageLimit = 25;
            var limits = new RetrievalLimitsViewModel(notification);
            Assert.False(limits.IsDocumentLimit);
            Assert.True(limits.IsPageLimit);
            Assert.Equal(10, limits.DocumentLimit);
            limits.DocumentLimit = 40;
            limits.IsPageLimit = false;
            limits.ApplySettings();
            Assert.Equal(0, notification.Settings.DocumentLimit);
            Assert.Equal(0, notification.Settings.PageLimit);

            limits.IsQueueLimit = true;
            limits.QueueLimit = 5;
            limits.ApplySettings();
            Assert.Equal(5, notification.Settings.QueueLimit);

            var text = new FieldCriteriaViewModel("Vendor", Obnevio.ConditionOperator.Equal, ViewFieldType.String, false, null);
            Assert.Contains(Obnevio.ConditionOperator.BeginsWith, text.AvailableOperators);
            Assert.Contains(Obnevio.ConditionOperator.Equal, text.AvailableOperators);
            Assert.DoesNotContain(Obnevio.ConditionOperator.HasAllValues, text.AvailableOperators);
            var amounts = new FieldCriteriaViewModel("Amounts", Obnevio.ConditionOperator.GreaterThan, ViewFieldType.Numeric, true, null);
            Assert.Contains(Obnevio.ConditionOperator.HasAllValues, amounts.AvailableOperators);
            Assert.DoesNotContain(Obnevio.ConditionOperator.Equal, amounts.AvailableOperators);
            Assert.DoesNotContain(Obnevio.ConditionOperator.Contains, amounts.AvailableOperators);
        }
    }
}
