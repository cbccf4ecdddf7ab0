/*
 * xUnit tests for the QFAPI object that scripts receive on event arguments. Each test opens a
 * session through ScriptHost.Open, builds event args, and calls the API from there. The tests
 * check where messages end up: the view log in ScriptHost.Messages and the process results on
 * BPManager.Instance. They also check dialog and error reporting, and commands that are looked up
 * by category and id in BaseProject.CommandManager. The last test checks that creating a
 * processing environment makes it the current one.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using Obnevio.BatchProcessor;
using Obnevio.BatchProcessor.ComponentModel;
using Obnevio.Project;
using Obnevio.Project.Design;
using Obnevio.QuickFields.Scripting;
using Xunit;

namespace Obnevio.QuickFields.Tests.Scripting
{
    /// <summary>
    /// xUnit runs tests in the same collection one at a time. That matters here because these tests
    /// read and reset shared static state.
    /// </summary>
    [Collection("Scripting")]
    public class QFAPITests
    {
        [Fact]
        public void MessagesGoToTheViewAndTheResultsTiedToTheirDocument()
        {
            var session = ScriptHost.Open();
            var document = ScriptHost.Document(session.ClassManager[0], "p1.tif");
            var e = ScriptHost.Create<AfterDocumentProcessedArgs>(document);
            QFAPI api = e.API;

            // A true flag sends the message to the view as well. The next test shows that leaving
            // it out or passing false sends the message to the results only.
            api.WriteMessage("info", true);
            api.WriteWarningMessage("warn", true, e.Document);
            api.WriteErrorMessage("error", true, e.Document);
            api.WriteLogMessage("log only");

            // View messages keep the order of the calls, and the log-only message is typed as
            // Information.
            Assert.Equal(new[] { "info", "warn", "error", "log only" }, ScriptHost.Messages.Select(m => m.Text));
            Assert.Equal(new[] { OutputMessageType.Information, OutputMessageType.Warning, OutputMessageType.Error, OutputMessageType.Information },
                ScriptHost.Messages.Select(m => m.MessageType).ToArray());
            // A message written without a document carries null, while the warning carries the
            // very instance passed as e.Document.
            Assert.Null(ScriptHost.Messages[0].Document);
            Assert.Same(document, ScriptHost.Messages[1].Document);
            // The log message goes to the view only.
            Assert.Equal(new[] { "info", "warn", "error" }, BPManager.Instance.ProcessResults.Messages.Select(m => m.Text));

            // Without views the messages are dropped.
            BPManager.Instance.OutputViewer = null;
            BPManager.Instance.ProcessResults = null;
            // Both view targets are now null, so the test passes as long as these calls return
            // without throwing.
            api.WriteMessage("nowhere");
            api.WriteLogMessage("nowhere");
        }

        [Fact]
        public void MessagesLeftOutOfTheLogGoToTheResultsOnly()
        {
            var session = ScriptHost.Open();
            var e = ScriptHost.Create<AfterDocumentProcessedArgs>(ScriptHost.Document(session.ClassManager[0], "p1.tif"));
            QFAPI api = e.API;

            api.WriteMessage("info");
            api.WriteWarningMessage("warn", false);
            api.WriteErrorMessage("error", e.Document);

            // None of these calls passed true, so nothing reached the view.
            Assert.Empty(ScriptHost.Messages);
            Assert.Equal(new[] { "info", "warn", "error" }, BPManager.Instance.ProcessResults.Messages.Select(m => m.Text));
        }

        [Fact]
        public void SilentDialogsAndErrorsAreLoggedAndCommandsRunByCategoryAndId()
        {
            ScriptHost.Open();
            QFAPI api = ScriptHost.Create<DocumentStoredArgs>().API;
            using (var form = new Form())
                Assert.Equal(DialogResult.None, api.ShowDialog(form));
            api.ShowErrorBox("bad input");
            api.RecordException(new InvalidOperationException("boom"), true);
            // Three entries are expected. One comes from the error box, and two come from
            // RecordException: the text containing the exception type, then the bare message.
            Assert.Equal(3, ScriptHost.Messages.Count);
            Assert.Equal("bad input", ScriptHost.Messages[0].Text);
            Assert.Contains("InvalidOperationException: boom", ScriptHost.Messages[1].Text);
            Assert.Equal("boom", ScriptHost.Messages[2].Text);
            Assert.All(ScriptHost.Messages, m => Assert.Equal(OutputMessageType.Error, m.MessageType));

            var clicks = new List<Tuple<object, object, CommandSource>>();
            BaseProject.CommandManager.Add(new Command("Session", "Export", (sender, data, source) => clicks.Add(Tuple.Create(sender, data, source))));
            api.ExecuteCommand("Export", "batch 7", "Session");
            // The id and the category are both matched without regard to case, so this second call
            // reaches the same handler.
            api.ExecuteCommand("export", 8, "SESSION");
            // No category is the empty category, and a command not there does nothing.
            api.ExecuteCommand("Export");
            api.ExecuteCommand("Missing", null, "Session");
            Assert.Equal(2, clicks.Count);
            // The sender passed to the handler is the API object itself, and the source is marked
            // as API.
            Assert.Same(api, clicks[0].Item1);
            Assert.Equal("batch 7", clicks[0].Item2);
            Assert.Equal(8, clicks[1].Item2);
            Assert.Equal(CommandSource.API, clicks[0].Item3);
        }

        [Fact]
        public void ProcessingEnvironmentBecomesTheCurrentOne()
        {
            // The type is looked up by name and built with nonPublic set to true. Passing true to
            // GetType makes a missing type throw, so the test fails at this line.
            Type type = typeof(QFAPI).Assembly.GetType("Obnevio.QuickFields.Scripting.ProcessingScriptEnvironment", true);
            object environment = Activator.CreateInstance(type, true);
            // Constructing the environment is enough for it to become
            // ScriptingEnvironment.Current.
            Assert.Same(environment, ScriptingEnvironment.Current);
        }
    }
}
