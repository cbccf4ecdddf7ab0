/*
 * Covers smaller agent parts: folder browsing, schedule snapshots and how they sort, the settings
 * provider, and the static AgentLogger. The browse test serializes AgentItemBrowseInfo with
 * DataContractSerializer and inspects the XML, so it checks the element names a client receives,
 * not only the object's properties. The logger test registers a ListLogger with the process-wide
 * AgentLogger. In finally it removes the logger and sets the level back to Low, so later tests see
 * neither.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Runtime.Serialization;
using System.Xml;
using System.Xml.Linq;
using Obnevio.QuickFields.Agent;
using Obnevio.QuickFields.Agent.ComponentModel;
using Obnevio.QuickFields.Agent.Runtime;
using Xunit;

namespace Obnevio.QuickFields.Tests.Agent
{
    [Collection("Agent")]
    public class StatusSettingsLoggingTests : AgentTestBase
    {
        /// <summary>
        /// Records each message as "Type:message" in call order, so the test can compare the whole
        /// sequence. Only warnings answer true to AlwaysLogMessageOfType.
        /// </summary>
        private class ListLogger : IAgentLogger
        {
            public readonly List<string> Messages = new List<string>();
            public bool AlwaysLogMessageOfType(LoggingMessageType messageType) { return messageType == LoggingMessageType.Warning; }
            public void LogMessage(string message, LoggingMessageType messageType, int eventId, int category) { Messages.Add(messageType + ":" + message); }
        }

        [Fact]
        public void BrowseFolder_ListsVisibleSubfoldersAndSessionFilesOnly()
        {
            // The setup holds a folder with no session in it, a hidden folder, a session file, a
            // plain text file and a hidden session file. Only Batches and Invoices are expected as
            // children.
            SaveFile(Path.Combine("Browse", "Batches", "x.txt"), "");
            SaveFile(Path.Combine("Browse", ".cache", "y.qfx"), "");
            SaveFile(Path.Combine("Browse", "Invoices.qfx"), "<Session />");
            SaveFile(Path.Combine("Browse", "notes.txt"), "");
            SaveFile(Path.Combine("Browse", ".old.qfx"), "");

            AgentItemBrowseInfo folder = AgentItemBrowseInfo.Create(Path.Combine(Folder, "Browse"));
            XDocument wire = new XDocument();
            using (XmlWriter writer = wire.CreateWriter())
            {
                new DataContractSerializer(typeof(AgentItemBrowseInfo)).WriteObject(writer, folder);
            }

            Assert.Equal(AgentItemBrowseType.Folder, folder.Type);
            // Elements are matched by local name only, so the data contract's XML namespace
            // doesn't matter.
            XElement children = wire.Root.Elements().Single(e => e.Name.LocalName == "children");
            // The session is labelled "Invoices", without its .qfx extension, and the hidden
            // entries are left out.
            Assert.Equal(new[] { "Batches", "Invoices" }, children.Descendants().Where(e => e.Name.LocalName == "label").Select(e => e.Value));
            Assert.Equal(AgentItemBrowseType.Session, AgentItemBrowseInfo.Create(Path.Combine(Folder, "Browse", "Invoices.qfx")).Type);
            // Create returns null for a path that is neither a folder nor a session file.
            Assert.Null(AgentItemBrowseInfo.Create(Path.Combine(Folder, "Browse", "notes.txt")));
        }

        [Fact]
        public void ScheduleSnapshot_RoundTripsThroughFile()
        {
            // Every field is set except NextRun, and two status flags are combined, to check that
            // flag values survive the file.
            CurrentScheduleSnapshot snapshot = new CurrentScheduleSnapshot { ScheduleId = "Nightly", SessionId = "7", LastRun = new DateTime(2026, 5, 1, 22, 0, 0, DateTimeKind.Utc), ScheduleStatus = ScheduleStatus.Queued, PlaceInQueue = 2, NumberOfProcessingErrors = 3, TriggerType = TriggerType.RunWeekly, StartTime = new DateTime(2026, 5, 1, 22, 0, 5, DateTimeKind.Utc), LastRunStatusCode = LastRunStatusCode.Error | LastRunStatusCode.Unstored };
            FileInfo file = new FileInfo(Path.Combine(Folder, "Nightly.xml"));

            CurrentScheduleSnapshot.Save(file, snapshot);
            CurrentScheduleSnapshot read;
            using (XmlReader reader = XmlReader.Create(file.FullName))
            {
                read = CurrentScheduleSnapshot.Create(file, reader);
            }

            // NextRun was never set, so it must read back as null.
            Assert.Equal(new object[] { "Nightly", "7", snapshot.LastRun, null, ScheduleStatus.Queued, 2, 3, TriggerType.RunWeekly, snapshot.StartTime, snapshot.LastRunStatusCode },
                new object[] { read.ScheduleId, read.SessionId, read.LastRun, read.NextRun, read.ScheduleStatus, read.PlaceInQueue, read.NumberOfProcessingErrors, read.TriggerType, read.StartTime, read.LastRunStatusCode });
        }

        [Fact]
        public void ScheduleSnapshotComparer_PutsRunningThenQueuedByPlaceThenActiveThenNextRun()
        {
            DateTime t = new DateTime(2026, 1, 1);
            // Every snapshot has the same LastRun, so LastRun can't decide the order.
            Func<string, DateTime?, ScheduleStatus, int, CurrentScheduleSnapshot> make = (id, next, status, place) => new CurrentScheduleSnapshot { ScheduleId = id, NextRun = next, ScheduleStatus = status, PlaceInQueue = place, LastRun = t };
            List<CurrentScheduleSnapshot> list = new List<CurrentScheduleSnapshot>
            {
                make("unscheduled", null, ScheduleStatus.Finished, 0), make("later", t.AddDays(2), ScheduleStatus.Finished, 0),
                make("queued2", t.AddDays(1), ScheduleStatus.Queued, 2), make("active", t.AddDays(3), ScheduleStatus.Active, 0),
                make("sooner", t.AddDays(1), ScheduleStatus.Finished, 0), make("queued1", t.AddDays(4), ScheduleStatus.Queued, 1),
                make("running", t.AddDays(5), ScheduleStatus.Running, 0),
            };

            list.Sort(CurrentScheduleSnapshot.DefaultComparer.Instance);

            // The expected order is: Running first, then Queued by ascending PlaceInQueue (queued1
            // comes before queued2 despite a later NextRun), then Active, then the rest by
            // NextRun, with a null NextRun last.
            Assert.Equal("running queued1 queued2 active sooner later unscheduled", string.Join(" ", list.Select(s => s.ScheduleId)));
        }

        [Fact]
        public void SettingsProvider_ReportsMissingSettingsFileAndReadsPresentOne()
        {
            int missing = 0;
            // The handler counts how often the provider reports a missing settings file.
            SettingsProvider provider = new SettingsProvider((sender, e) => missing++);

            Assert.Equal(0, provider.CreateReader().Count);
            // With no Settings.xml, the reader is empty and the handler fires once.
            Assert.Equal(1, missing);
            SaveFile("Settings.xml", "<Settings />");
            IItemReader reader = provider.CreateReader();
            Assert.IsType<Settings>(reader.GetObjectAtIndex(0));
            // Once the file exists, reading it raises no new report, so the count stays at 1.
            Assert.Equal(1, missing);
        }

        [Fact]
        public void AgentLogger_SendsMessagesAtOrBelowLevelAndEachExceptionOnce()
        {
            ListLogger logger = new ListLogger();
            AgentLogger.AddLogger(logger);
            try
            {
                AgentLogger.LoggingLevel = LoggingLevel.Low;
                Exception error = new InvalidOperationException("disk full");
                AgentLogger.WriteException(error);
                // The same exception object is logged twice, but only one "Error:disk full" is
                // expected.
                AgentLogger.WriteException(error);
                // Given 302 and the name "Orders", the expected text is the
                // session-reference-not-found message with that name filled in.
                AgentLogger.WriteException(302, "Orders");
                AgentLogger.WriteCriticalWarning("low memory");
                AgentLogger.WriteWarning("slow");
                AgentLogger.WriteInformation("started {0}", 1);
                // At Low, the information and diagnostic messages are dropped. After the switch to
                // Diagnostic, the second diagnostic is kept and formatted as "detail 2".
                AgentLogger.WriteDiagnostic("detail");
                AgentLogger.LoggingLevel = LoggingLevel.Diagnostic;
                AgentLogger.WriteDiagnostic("detail {0}", 2);

                Assert.Equal(new[] { "Error:disk full", "Error:The session reference \"Orders\" was not found.", "CriticalWarning:low memory", "Warning:slow", "Diagnostic:detail 2" }, logger.Messages);
            }
            finally
            {
                AgentLogger.RemoveLogger(logger);
                AgentLogger.LoggingLevel = LoggingLevel.Low;
            }
        }
    }
}
