/*
 * Checks the client's workspace, options and layout services against a throwaway folder tree. The
 * constructor points a DirectoryService's settings and workspaces folders under a unique temporary
 * root, and Dispose deletes that root. The workspace tests run a configuration through create,
 * save, list, reload, open and delete, and the batch listing built on top of it. The options test
 * reads the defaults, changes them, saves them and reads them back in a fresh service. The layout
 * tests drive LayoutService through LoadLayout and the Prism EventAggregator events it publishes
 * and answers.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Microsoft.Practices.Prism.PubSubEvents;
using Obnevio.QuickFields.Configuration;
using Obnevio.QuickFields.Enums;
using Obnevio.QuickFields.Events;
using Obnevio.QuickFields.Models;
using Obnevio.QuickFields.Services;
using Xunit;

namespace Obnevio.QuickFields.Tests.Scanning
{
    /// <summary>
    /// The client's own services the bootstrapper registers: workspaces, options
    /// and the layout, on folders of their own.
    /// </summary>
    public class ClientServicesTests : IDisposable
    {
        /// <summary>
        /// xUnit builds a new instance for every test, so each test gets its own empty root and
        /// sees no files from another test.
        /// </summary>
        private readonly string root = Path.Combine(Path.GetTempPath(), "qf-scanning-" + Guid.NewGuid().ToString("N"));
        private readonly DirectoryService directories;

        public ClientServicesTests()
        {
            // Both services under test take this instance, so their settings and workspace files
            // land under root.
            directories = new DirectoryService { SettingsDirectory = Path.Combine(root, "Settings"), WorkspacesDirectory = Path.Combine(root, "Workspaces") };
        }

        public void Dispose()
        {
            // The IOException is swallowed so that a missing or still-locked folder does not fail
            // an otherwise passing test.
            try { Directory.Delete(root, true); } catch (IOException) { }
        }

        [Fact]
        public void WorkspacesAreSavedLoadedListedAndDeleted()
        {
            var service = new WorkspaceService(directories);

            // A new workspace (start page New) is temporary and not written until it is saved.
            WorkspaceConfiguration temporary = service.CreateTemporaryWorkspaceConfiguration();
            Assert.True(temporary.IsTemporary);
            // The temporary workspace has not been saved, so nothing is listed yet.
            Assert.Empty(service.GetAllWorkspacesAsync().Result);

            // The shell saves it under a name, with the engine's properties, the document class and the layout.
            var saved = new WorkspaceConfiguration();
            // Giving the item saved.ID lets the listed entry be matched back to this workspace
            // later.
            saved.Configuration = new ConfigurationItem("Invoices", string.Empty, saved.ID, ConfigurationType.Workspace, string.Empty, DateTime.UtcNow);
            saved.IsTemporary = false;
            saved.Engine.Type = ScannerType.UniversalCapture;
            saved.Engine.Properties["SEARCHDIRECTORY"] = "/scans";
            saved.Engine.Properties["INCLUDESUBFOLDERS"] = true;
            // A long, not an int: the reload check compares with 9L, so the stored property must
            // come back as the same numeric type.
            saved.Engine.Properties["PAPERSIZE"] = 9L;
            saved.StorageMethod.Type = StorageMethod.StorageType.Immediate;
            // The processing items are checked after the reload by their ID, "DocumentClass_1".
            saved.SetProcessConfigurationItems(new[] { new ConfigurationItem("Invoice", "d", "DocumentClass_1", ConfigurationType.DocumentClass, "http://127.0.0.1/api/documentclasses/1", DateTime.UtcNow) });
            saved.LayoutInformation = new LayoutInformation { UseCompactLayout = true };
            saved.LayoutInformation.ColumnWidths["DocumentListColumn"] = "300";
            saved.LayoutInformation.PaneVisibility["MessageLogRow"] = false;
            service.SaveWorkspaceConfiguration(saved);

            // Single() also proves that saving wrote exactly one workspace.
            ConfigurationItem listed = service.GetAllWorkspacesAsync().Result.Single();
            Assert.Equal(new[] { "Invoices", saved.ID }, new[] { listed.Name, listed.ID });
            // CreateWorkspaceConfiguration rebuilds the full configuration from the listed item;
            // every saved setting is compared below.
            WorkspaceConfiguration loaded = service.CreateWorkspaceConfiguration(listed);
            Assert.Equal(ScannerType.UniversalCapture, loaded.Engine.Type);
            Assert.Equal("/scans", loaded.Engine.Properties["SEARCHDIRECTORY"]);
            Assert.Equal(true, loaded.Engine.Properties["INCLUDESUBFOLDERS"]);
            Assert.Equal(9L, loaded.Engine.Properties["PAPERSIZE"]);
            Assert.Equal(StorageMethod.StorageType.Immediate, loaded.StorageMethod.Type);
            Assert.Equal("DocumentClass_1", loaded.GetProcessingConfigurationItems().Single().ID);
            Assert.True(loaded.LayoutInformation.UseCompactLayout);
            Assert.Equal("300", loaded.LayoutInformation.ColumnWidths["DocumentListColumn"]);
            Assert.False(loaded.LayoutInformation.PaneVisibility["MessageLogRow"]);
            // Opening stamps the access time the recent list sorts by.
            Assert.NotNull(service.LoadWorkspaceConfiguration(listed).Configuration.LastAccessed);

            // The default workspace is found by ID, a workspace file by its path (-w); anything else is none.
            Assert.Equal("Invoices", service.CreateWorkspaceConfigurationFromID(saved.ID).Name);
            Assert.Null(service.CreateWorkspaceConfigurationFromID("missing"));
            // DataLocation of the listed item is the workspace file's path, which is what the path
            // lookup takes.
            Assert.Equal(saved.ID, service.CreateWorkspaceConfigurationFromPath(listed.DataLocation).ID);
            Assert.Null(service.CreateWorkspaceConfigurationFromPath(Path.Combine(root, "none.xml")));

            // A session opens in a workspace that processes with it and shares its ID (its batches).
            var session = new ConfigurationItem("Mail", null, "Session_4", ConfigurationType.Session, "http://127.0.0.1/api/sessions/4", DateTime.UtcNow);
            WorkspaceConfiguration sessionWorkspace = service.CreateWorkspaceConfiguration(session);
            Assert.Equal("Session_4", sessionWorkspace.ID);
            // Same, not Equal: the session item itself becomes the processing item.
            Assert.Same(session, sessionWorkspace.GetProcessingConfigurationItems().Single());

            // After deletion the listing is empty again, so the file is gone and not just hidden.
            service.DeleteWorkspace(listed);
            Assert.Empty(service.GetAllWorkspacesAsync().Result);
        }

        [Fact]
        public void TemporaryWorkspacesKeptForTheirBatchesAreBatchesNotWorkspaces()
        {
            var service = new WorkspaceService(directories);
            WorkspaceConfiguration kept = service.CreateTemporaryWorkspaceConfiguration();
            // Saved, yet as shown below it lists as a batch and not as a workspace, because it is
            // still temporary.
            service.SaveWorkspaceConfiguration(kept);
            // An orphaned batch gets a temporary workspace with the batch's configuration ID.
            WorkspaceConfiguration orphan = service.CreateTemporaryWorkspaceConfiguration("gone-config");
            // The orphan is saved with the second argument set to true.
            service.SaveWorkspaceConfiguration(orphan, true);

            // Neither temporary workspace appears among the workspaces.
            Assert.Empty(service.GetAllWorkspacesAsync().Result);
            // The other two dependencies are passed as null; the Batch query returns both saved
            // temporaries.
            var batches = new ConfigurationService(null, service, null).GetConfigurationItemsAsync(ConfigurationType.Batch).Result;
            Assert.Equal(new[] { ConfigurationType.Batch, ConfigurationType.BatchWorkspace },
                batches.OrderBy(b => b.ID == "gone-config").Select(b => b.ConfigurationType).ToArray());
            // Opening the batch item gives back a temporary workspace.
            Assert.True(service.CreateWorkspaceConfiguration(batches.First(b => b.ID == kept.ID)).IsTemporary);
        }

        [Fact]
        public void OptionsHaveDefaultsAndRoundTripThroughTheirFile()
        {
            var service = new OptionsService(directories);
            // No options file exists yet, so every read below comes from the defaults.
            service.LoadOptions();
            Assert.True(service.GetOption<bool>("Prompts", "ConfirmWhenDeletingWorkspace"));
            Assert.False(service.GetOption<bool>("Startup", "HasDefaultWorkspace"));
            Assert.Null(service.GetOption<string>("QuickFieldsServer", "ServerAddress"));
            Assert.Equal(EmptyDocumentBehavior.Ask, service.GetOption<EmptyDocumentBehavior>("Prompts", "EmptyDocumentBehavior"));

            service.SetOption("Prompts", "ConfirmWhenDeletingWorkspace", false);
            service.SetOption("Prompts", "EmptyDocumentBehavior", EmptyDocumentBehavior.Keep);
            service.SetOption("QuickFieldsServer", "ServerAddress", "http://127.0.0.1:8094/api");
            // The options dialog hands back only the changed values.
            var changed = new OptionsValueSet();
            changed["Revision", "SelectionBehaviorOnDocumentSplit"] = SelectionBehaviorOnDocumentSplit.SelectNewDocumentOnSplit;
            // Only the value in the set is changed; ConfirmWhenStoringDocuments is untouched and
            // still reads its default true after the reload.
            service.SetOptions(changed);
            service.SaveOptions();

            // A fresh service reads the file that SaveOptions wrote to the settings folder, so the
            // checks below prove the round trip.
            var reloaded = new OptionsService(directories);
            reloaded.LoadOptions();
            Assert.False(reloaded.GetOption<bool>("Prompts", "ConfirmWhenDeletingWorkspace"));
            Assert.True(reloaded.GetOption<bool>("Prompts", "ConfirmWhenStoringDocuments"));
            Assert.Equal(EmptyDocumentBehavior.Keep, reloaded.GetOption<EmptyDocumentBehavior>("Prompts", "EmptyDocumentBehavior"));
            Assert.Equal(SelectionBehaviorOnDocumentSplit.SelectNewDocumentOnSplit, reloaded.GetOption<SelectionBehaviorOnDocumentSplit>("Revision", "SelectionBehaviorOnDocumentSplit"));
            Assert.Equal("http://127.0.0.1:8094/api", reloaded.GetOption<string>("QuickFieldsServer", "ServerAddress"));
            // An option that was never set and has no default reads as null.
            Assert.Null(reloaded.GetOptions()["Startup", "DefaultWorkspace"]);
            // The defaults stay what they were (reset to defaults reads them).
            Assert.Equal(true, reloaded.DefaultOptions["Prompts", "ConfirmWhenDeletingWorkspace"]);
        }

        [Fact]
        public void LoadingALayoutChangesTheOneLayoutInUse()
        {
            var events = new EventAggregator();
            var told = new List<ChangeLayoutEventArgs>();
            // The true argument keeps a strong reference to the told.Add delegate, so the
            // subscription is not lost to garbage collection during the test.
            events.GetEvent<ChangeLayoutEvent>().Subscribe(told.Add, true);
            var service = new LayoutService(events);
            // Holding on to this instance shows that LoadLayout copies into it rather than
            // replacing it.
            LayoutInformation current = service.CurrentLayout;
            service.DefaultLayout = new LayoutInformation();
            service.DefaultLayout.ColumnWidths["MetadataColumn"] = "300";

            var workspaceLayout = new LayoutInformation { IsLayoutForWorkspace = true, UseCompactLayout = true };
            workspaceLayout.ColumnWidths["MetadataColumn"] = "120";
            // The workspace layout's values, compact true and width 120, are copied into the
            // current layout.
            service.LoadLayout(workspaceLayout);
            Assert.Same(current, service.CurrentLayout);
            Assert.True(current.IsLayoutForWorkspace);
            Assert.Equal("120", current.ColumnWidths["MetadataColumn"]);

            // Reset layout: the defaults are copied into the layout in use; the defaults stay.
            service.DefaultLayout.CopyTo(service.CurrentLayout);
            service.LoadLayout(service.CurrentLayout);
            Assert.Equal("300", current.ColumnWidths["MetadataColumn"]);
            // Each load tells the views the compact setting and the panes of the layout in use.
            Assert.Equal(new object[] { LayoutChangeType.Compact, true, LayoutChangeType.Panes, current, LayoutChangeType.Compact, false, LayoutChangeType.Panes, current },
                told.SelectMany(e => new[] { e.ChangeType, e.Data }));
            // Changing the layout in use leaves the defaults at 300, so CopyTo copied the widths
            // rather than sharing the dictionary.
            current.ColumnWidths["MetadataColumn"] = "50";
            Assert.Equal("300", service.DefaultLayout.ColumnWidths["MetadataColumn"]);
        }

        [Fact]
        public void TheDocumentListsCompactSettingIsAnsweredFromAndKeptInTheLayoutInUse()
        {
            var events = new EventAggregator();
            var service = new LayoutService(events);
            // The layout in use now reports compact as true.
            service.LoadLayout(new LayoutInformation { UseCompactLayout = true });

            // 011's document list asks when it is built, then reports each change.
            var request = new RequestLayoutInfoEventArgs(string.Empty, LayoutChangeType.Compact, false);
            // The service answers on the spot: it marks the request handled and replaces the false
            // passed in with the layout's true.
            events.GetEvent<RequestLayoutInfoEvent>().Publish(request);
            Assert.True(request.Handled);
            Assert.Equal(true, request.Data);

            // A change report from the list is written back into the layout in use.
            events.GetEvent<LayoutChangedEvent>().Publish(new LayoutChangedEventArgs(string.Empty, LayoutChangeType.Compact, false));
            Assert.False(service.CurrentLayout.UseCompactLayout);
        }
    }
}
