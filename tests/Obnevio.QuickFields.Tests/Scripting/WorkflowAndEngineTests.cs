/*
 * Tests two script-facing features in a host session: starting a workflow from a stored-document
 * event, and reading engine details from the session's scan engine info. Each test opens a
 * session, builds event arguments through ScriptHost.Create, and checks return values and the
 * messages gathered in ScriptHost.Messages. The second test keeps one info object and swaps the
 * session's current engine, so each read reflects the engine that is current at call time. Tests
 * in the same xUnit collection do not run in parallel, which keeps the shared host state from
 * mixing between tests.
 */
using System;
using System.Linq;
using Obnevio.BatchProcessor.ComponentModel;
using Obnevio.BatchProcessor.Runtime;
using Obnevio.QuickFields.Processes.Proxies;
using Obnevio.QuickFields.Scripting;
using Obnevio.QuickFields.Scripting.ComponentModel;
using Obnevio.QuickFields.Scripting.Engines;
using Xunit;

namespace Obnevio.QuickFields.Tests.Scripting
{
    [Collection("Scripting")]
    public class WorkflowAndEngineTests
    {
        // The workflow server's queue (MSMQ) can't be reached here; the failure is recorded and false returned.
        [Fact]
        public void StartWorkflowReturnsFalseForBadInputOrAnUnreachableServer()
        {
            var session = ScriptHost.Open();
            var item = new DocumentProperties { Name = "Doc", Id = 40, Path = @"\Doc", EntryGuid = Guid.NewGuid().ToString(), Repository = "Finance" };
            var result = new StoreDocumentResult { Item = item, Server = "127.0.0.1", UserName = "capture", UserSID = "S-1-5-21-1" };
            var stored = ScriptHost.Create<DocumentStoredArgs>(ScriptHost.Document(session.ClassManager[0], "p1.tif"), result);

            // Each of these is rejected before any message is recorded: null entry data, entry
            // data other than the document's own, an empty server and a null workflow name.
            Assert.False(stored.StartWorkflow("127.0.0.1", "Approve", null));
            Assert.False(stored.StartWorkflow("127.0.0.1", "Approve", new ObnevioEntryData("Doc", @"\Doc", 0, item.EntryGuid)));
            Assert.False(stored.StartWorkflow(string.Empty, "Approve", stored.DocumentData));
            Assert.False(stored.StartWorkflow("127.0.0.1", null, stored.DocumentData));
            Assert.Empty(ScriptHost.Messages);

            // Only well-formed calls get as far as the server. Both overloads fail here, including
            // the one that adds rule, repository and user details, and each leaves an error-typed
            // message.
            Assert.False(stored.StartWorkflow("127.0.0.1", "Approve", stored.DocumentData));
            Assert.False(stored.StartWorkflow("127.0.0.1", "Approve", stored.DocumentData, "Rule", "127.0.0.1", "Finance", "capture", "S-1-5-21-1"));
            Assert.NotEmpty(ScriptHost.Messages);
            Assert.All(ScriptHost.Messages, m => Assert.Equal(OutputMessageType.Error, m.MessageType));
        }

        [Fact]
        public void EngineDetailsFollowTheEngineKind()
        {
            var session = ScriptHost.Open();
            // With no engine set on the session, no details are returned.
            IQFEngineInfo info = ScriptHost.Create<BeforeDocumentStoredArgs>(ScriptHost.Document(null, "p1.tif")).API.ScanEngine;
            Assert.Null(info.RetrieveEngineDetails());

            var files = new SettingsEngine();
            files["SEARCHDIRECTORY"] = "/scans";
            files["PAGEFILTER"] = "*.tif";
            files["INCLUDESUBFOLDERS"] = true;
            session.EngineManager.CurrentEngine = new UniversalCaptureProxy(files);
            // The universal capture proxy maps SEARCHDIRECTORY, PAGEFILTER and INCLUDESUBFOLDERS
            // to the directory, file type and subfolder flag. EngineDirectory reports the same
            // directory.
            var uc = (UCEngineDetails)info.RetrieveEngineDetails();
            Assert.Equal("/scans", uc.ScanDirectory);
            Assert.Equal("*.tif", uc.FileType);
            Assert.True(uc.IncludeSubFolders);
            Assert.Equal("/scans", info.EngineDirectory);
            Assert.False(info.IsEngineRunning);
            // Running state is read from the current engine on each access, so starting the engine
            // changes IsEngineRunning without fetching the info again.
            session.EngineManager.CurrentEngine.StartEngine();
            Assert.True(info.IsEngineRunning);

            var capture = new SettingsEngine();
            capture["SEARCHFOLDER"] = string.Empty;
            capture["PROP_ADV_SEACH_COMMAND"] = "{[Invoice]}";
            capture["TEMPLATE"] = "Invoice";
            capture["SERVER"] = "127.0.0.1";
            capture["DATABASE"] = "Finance";
            capture["SAVELOGIN"] = true;
            capture["USERNAME"] = string.Empty;
            session.EngineManager.CurrentEngine = new CaptureEngineProxy(capture);
            var ce = (LFCEEngineDetails)info.RetrieveEngineDetails();
            // With a search command, a template, a saved login and an empty user name set, the
            // details report advanced search, a template filter and Windows authentication, and no
            // login is required.
            Assert.True(ce.UsingAdvancedSearch && ce.HasTemplateFilter && ce.WindowsAuthentication);
            Assert.Equal("Finance", ce.Repository);
            Assert.False(ce.IsLoginRequired);

            // A missing setting stops the reading there; the settings not read stay empty.
            var partial = new SettingsEngine();
            partial["SEARCHFOLDER"] = "/in";
            session.EngineManager.CurrentEngine = new CaptureEngineProxy(partial);
            var some = (LFCEEngineDetails)info.RetrieveEngineDetails();
            Assert.Equal("/in", some.SearchDirectory);
            Assert.Null(some.Server);
            // The login settings are never read here, so a login is reported as required.
            Assert.True(some.IsLoginRequired);

            // A plain proxy of another kind yields no details even though it has settings, but its
            // name is still reported.
            session.EngineManager.CurrentEngine = new EngineProxy("Scanner", files);
            Assert.Null(info.RetrieveEngineDetails());
            Assert.Equal("Scanner", info.EngineName);
        }
    }
}
