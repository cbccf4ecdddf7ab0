/*
 * Drives the save-workspace and options dialog view models through their properties, indexer and
 * commands. The services underneath are real directory, workspace, batch and options services, all
 * rooted in one temporary folder per test. The constructor builds those services on the folder.
 * SaveWorkspace stores workspaces so the dialogs have existing names and IDs to check against.
 * Dispose deletes the folder. Each test assigns Notification before reading the view model's
 * state, because the suggested name, validation and option values are all derived from that
 * notification.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Microsoft.Practices.Prism.PubSubEvents;
using Obnevio.QuickFields.Configuration;
using Obnevio.QuickFields.Models;
using Obnevio.QuickFields.Notifications;
using Obnevio.QuickFields.Scanning;
using Obnevio.QuickFields.Scanning.Notifications;
using Obnevio.QuickFields.Scanning.ViewModels;
using Obnevio.QuickFields.Services;
using Xunit;

namespace Obnevio.QuickFields.Tests.Scanning
{
    /// <summary>
    /// The dialogs' view models (their logic runs without WPF): save workspace and options,
    /// on the services the shell hands them.
    /// </summary>
    public class DialogViewModelTests : IDisposable
    {
        /// <summary>
        /// xUnit creates a new instance of the class for each test, so the GUID (format "N" gives
        /// 32 hex digits, no hyphens) gives every test its own folder tree.
        /// </summary>
        private readonly string root = Path.Combine(Path.GetTempPath(), "qf-scanning-" + Guid.NewGuid().ToString("N"));
        private readonly DirectoryService directories;
        private readonly WorkspaceService workspaces;
        private readonly BatchManager batches;

        public DialogViewModelTests()
        {
            // Both directories sit under root, so Dispose's single recursive delete removes
            // everything the services wrote.
            directories = new DirectoryService { SettingsDirectory = Path.Combine(root, "Settings"), WorkspacesDirectory = Path.Combine(root, "Workspaces") };
            workspaces = new WorkspaceService(directories);
            batches = new BatchManager(new EventAggregator()) { RootDirectory = Path.Combine(root, "Batches") };
        }

        public void Dispose()
        {
            // Only IOException is swallowed, so a file still held open does not fail a test whose
            // assertions already passed; other exceptions still surface.
            try { Directory.Delete(root, true); } catch (IOException) { }
        }

        /// <summary>
        /// Builds a workspace whose configuration item carries the workspace's own ID, saves it as
        /// non-temporary and returns the item, so tests can compare names and IDs with what the
        /// dialogs report.
        /// </summary>
        private ConfigurationItem SaveWorkspace(string name)
        {
            var workspace = new WorkspaceConfiguration();
            workspace.Configuration = new ConfigurationItem(name, string.Empty, workspace.ID, ConfigurationType.Workspace, string.Empty, DateTime.UtcNow);
            workspace.IsTemporary = false;
            workspaces.SaveWorkspaceConfiguration(workspace);
            return workspace.Configuration;
        }

        [Fact]
        public void TheSaveDialogSuggestsAFreeNameRefusesUsedOnesAndKeepsASessionsName()
        {
            SaveWorkspace("Workspace 1");
            SaveWorkspace("Invoices");
            // Blocks on the async listing; the saved names become the list the dialog validates
            // against.
            var existing = workspaces.GetAllWorkspacesAsync().Result;
            // The third argument says whether the current configuration belongs to a session;
            // false here, true for the "Mail" notification further down.
            var notification = new SaveWorkspaceNotification("Invoices", existing, false, string.Empty, batches);
            // A no-op FinishInteraction gives the view model something to call if it closes the
            // dialog.
            var viewModel = new SaveWorkspaceViewModel { FinishInteraction = () => { } };
            viewModel.Notification = notification;

            // The current name "Invoices" is already saved, so the dialog proposes a free name
            // instead: "Workspace 1" is taken, giving "Workspace 2".
            Assert.Equal("Workspace 2", viewModel.WorkspaceName);
            Assert.True(viewModel.IsExistingWorkspace);
            // Name comparison ignores case: "INVOICES" collides with the saved "Invoices".
            viewModel.WorkspaceName = "INVOICES";
            // The indexer returns the validation message for a property name; an empty string
            // means the value is accepted.
            Assert.Equal(Resources.WorkspaceNameInUse, viewModel["WorkspaceName"]);
            viewModel.WorkspaceName = string.Empty;
            Assert.Equal(Resources.WorkspaceNameNeeded, viewModel["WorkspaceName"]);

            viewModel.WorkspaceName = "Letters";
            Assert.Equal(string.Empty, viewModel["WorkspaceName"]);
            Assert.False(viewModel.IsSameSession);

            // The shell tells when the current configuration is a session's: it is saved under its own name.
            // (Accepting needs WPF: its refusal to overwrite a workspace with documents shows a message box.)
            viewModel.Notification = new SaveWorkspaceNotification("Mail", existing, true, string.Empty, batches);
            // "Mail" is not among the saved workspaces, so this session's name is kept without
            // being flagged as existing.
            Assert.True(viewModel.IsSameSession);
            Assert.False(viewModel.IsExistingWorkspace);
        }

        [Fact]
        public void TheOptionsDialogHandsBackOnlyChangedOptionsAndTheDefaultWorkspacesID()
        {
            ConfigurationItem invoices = SaveWorkspace("Invoices");
            var options = new OptionsService(directories);
            // Options are loaded first and then one prompt is switched off, so the dialog opens on
            // a value that differs from its default.
            options.LoadOptions();
            options.SetOption("Prompts", "ConfirmWhenDeletingDocuments", false);
            // The notification carries the current values together with the workspace and options
            // services the dialog reads from.
            var notification = new ShowOptionsNotification(options.GetOptions(), workspaces, options);
            bool finished = false;
            var viewModel = new OptionsViewModel { FinishInteraction = () => finished = true };
            viewModel.Notification = notification;
            // DefaultWorkspace loads the workspace list asynchronously; waiting on its Task makes
            // the items available.
            viewModel.DefaultWorkspace.Task.Wait();
            // The default-workspace option takes part (in search, reset and accept) once the load's continuation added it.
            var optionList = (System.Collections.ICollection)typeof(OptionsViewModel).GetField("options", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance).GetValue(viewModel);
            Assert.True(System.Threading.SpinWait.SpinUntil(() => optionList.Count == 13, 5000));
            Assert.False(viewModel.ConfirmWhenDeletingDocuments.Value);
            Assert.True(viewModel.ConfirmWhenStoringDocuments.Value);
            // IsFiltered true means hidden: "STOR" keeps the storing prompt and hides the deleting
            // prompt, regardless of case.
            viewModel.SearchText = "STOR";
            Assert.False(viewModel.ConfirmWhenStoringDocuments.IsFiltered);
            Assert.True(viewModel.ConfirmWhenDeletingDocuments.IsFiltered);
            viewModel.SearchText = string.Empty;
            // The first item is the empty entry meaning no default workspace, followed by each
            // saved workspace.
            Assert.Equal(new[] { string.Empty, "Invoices" }, viewModel.DefaultWorkspace.Result.Items.Select(i => i.DisplayName));

            // Reset shows the defaults; only what differs from the opened values comes back.
            viewModel.ResetToDefaultsCommand.Execute(null);
            Assert.True(viewModel.ConfirmWhenDeletingDocuments.Value);
            viewModel.EmptyDocumentBehavior.Value = EmptyDocumentBehavior.Keep;
            viewModel.DefaultWorkspace.Result.Value = "Invoices";
            // The keys are section/name pairs. Of the values changed here, each differs from its
            // opened value, so all four come back; choosing a default workspace also sets
            // HasDefaultWorkspace.
            viewModel.AcceptChangesCommand.Execute(null);

            Assert.True(finished);
            Assert.True(notification.Confirmed);
            OptionsValueSet returned = notification.Options;
            Assert.Equal(new[] { "Prompts/ConfirmWhenDeletingDocuments", "Prompts/EmptyDocumentBehavior", "Startup/DefaultWorkspace", "Startup/HasDefaultWorkspace" },
                returned.Keys.Select(k => k.Key + "/" + k.Value).OrderBy(k => k));
            // The default workspace is returned by the workspace's ID, not by the display name
            // chosen in the list.
            Assert.Equal(invoices.ID, returned["Startup", "DefaultWorkspace"]);

            // As the shell applies them.
            options.SetOptions(returned);
            Assert.True(options.GetOption<bool>("Prompts", "ConfirmWhenDeletingDocuments"));
            Assert.True(options.GetOption<bool>("Startup", "HasDefaultWorkspace"));
            Assert.Equal(EmptyDocumentBehavior.Keep, options.GetOption<EmptyDocumentBehavior>("Prompts", "EmptyDocumentBehavior"));
        }
    }
}
