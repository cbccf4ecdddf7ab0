/*
 * Runs a ScheduleInstance end to end, once with a real SessionRunner.exe next to the test assembly
 * and once with a shell script that hangs, then checks its status, command line, logs, results and
 * LastRun file. NewInstance saves a "Nightly" daily schedule, an "Invoices" reference and the
 * session file that reference points to, then builds the instance "run1". A test calls Start, then
 * polls Refresh until EndTime is set. MonitorText calls Cleanup before it reads the monitor log.
 * The hang test needs chmod and /bin/sh.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Threading;
using System.Xml;
using Obnevio.QuickFields.Agent;
using Obnevio.QuickFields.Agent.ComponentModel;
using Obnevio.QuickFields.Agent.Runtime;
using Xunit;

namespace Obnevio.QuickFields.Tests.Agent
{
    [Collection("Agent")]
    public class ScheduleInstanceTests : AgentTestBase
    {
        private static readonly string Runner = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "SessionRunner.exe");

        private ScheduleInstance NewInstance(string referenceName)
        {
            SaveSchedule("Nightly", referenceName, new DailyTrigger(new DateTime(2026, 1, 1)));
            SaveReference("Invoices", SaveFile("Invoices.qfx", "<Session><Name>Invoice Run</Name><QFClassManager /></Session>"));
            // "run1" becomes the InstanceId, which the log, summary and LastRun assertions below
            // expect.
            return new ScheduleInstance(ScheduleProvider.GetSchedule("Nightly", true), "tests", "run1", "7");
        }

        private static void RefreshUntilEnded(ScheduleInstance instance)
        {
            Stopwatch watch = Stopwatch.StartNew();
            // The loop stops when EndTime is set or after 30 seconds of wall time. A runner that
            // never ends therefore shows up as failed assertions instead of stalling the test run.
            while (!instance.EndTime.HasValue && watch.Elapsed < TimeSpan.FromSeconds(30))
            {
                Thread.Sleep(100);
                instance.Refresh(TimeSpan.FromMinutes(1));
            }
        }

        private static string MonitorText(ScheduleInstance instance)
        {
            instance.Cleanup();
            return File.ReadAllText(OutputLogReferenceProvider.GetOutputLogFile("Nightly", instance.InstanceId, OutputLogPart.Monitor).FullName);
        }

        private LastRunData ReadLastRun()
        {
            using (XmlReader reader = XmlReader.Create(Path.Combine(Folder, LastRunData.Directory, "Nightly" + LastRunData.Extension), new XmlReaderSettings { IgnoreWhitespace = true }))
            {
                LastRunData lastRun = new LastRunData();
                reader.MoveToContent();
                lastRun.ReadXml(reader);
                return lastRun;
            }
        }

        [Fact]
        public void Start_RunsSessionRunnerAndCollectsLogsResultsAndLastRun()
        {
            ScheduleInstance instance = NewInstance("Invoices");

            Assert.True(instance.Start(Runner));
            RefreshUntilEnded(instance);

            Assert.Equal(InstanceStatus.Completed, instance.Status);
            // The command line must start with the switches -u -s -o and a quoted path, and end
            // with the quoted session file path.
            Assert.StartsWith("-u -s -o \"", instance.CommandLine);
            Assert.EndsWith("Invoices.qfx\"", instance.CommandLine);
            // "Invoice Run" comes from the Name element of the saved .qfx file, so the results
            // were written by the runner that opened that session.
            Assert.Equal("Invoice Run", new ResultsWrapper(instance.GetResults()).SessionName);
            Assert.Contains("Opened session \"Invoice Run\"", File.ReadAllText(OutputLogReferenceProvider.GetOutputLogFile("Nightly", "run1", OutputLogPart.Log).FullName));
            OutputLogReference summary = Assert.Single(OutputLogReferenceProvider.CreateProvider("Nightly", OutputLogPart.Summary));
            Assert.Equal(new[] { "Nightly", "run1" }, new[] { summary.ScheduleId, summary.InstanceId });
            LastRunData lastRun = ReadLastRun();
            // The LastRun file must record the schedule, the instance and a Success status code.
            Assert.Equal(new object[] { "Nightly", "run1", LastRunStatusCode.Success }, new object[] { lastRun.ScheduleId, lastRun.InstanceId, lastRun.StatusCode });
            Assert.Contains("Status changed to Completed.", MonitorText(instance));
        }

        [Fact]
        public void Refresh_KillsRunnerAfterThreeIdleRefreshes()
        {
            // A runner that hangs without ever writing its log.
            string hanging = SaveFile("hang.sh", "#!/bin/sh\nexec sleep 60\n");
            // The script is made executable so that Start can launch it directly as the runner.
            Process.Start("chmod", "+x \"" + hanging + "\"").WaitForExit();
            ScheduleInstance instance = NewInstance("Invoices");
            Assert.True(instance.Start(hanging));
            FileInfo log = OutputLogReferenceProvider.GetOutputLogFile("Nightly", "run1", OutputLogPart.Log);
            File.WriteAllText(log.FullName, "started");
            // The log's write time is pushed back five minutes, past the one-minute span passed to
            // each Refresh, so the runner looks idle at every refresh.
            log.LastWriteTimeUtc = DateTime.UtcNow.AddMinutes(-5);

            instance.Refresh(TimeSpan.FromMinutes(1));
            instance.Refresh(TimeSpan.FromMinutes(1));
            // After two idle refreshes the status is Inactive but the process is still alive. The
            // third refresh is what ends it as Killed.
            Assert.Equal(InstanceStatus.Inactive, instance.Status);
            Assert.True(instance.IsRunning);
            instance.Refresh(TimeSpan.FromMinutes(1));
            RefreshUntilEnded(instance);

            Assert.Equal(InstanceStatus.Killed, instance.Status);
            Assert.Equal(LastRunStatusCode.Killed, ReadLastRun().StatusCode);
            // The kill must also appear in the monitor log, on a line containing "T (".
            Assert.Contains("T (", MonitorText(instance));
        }

        [Theory]
        [InlineData(true, "The session reference \"Missing\" was not found.")]
        [InlineData(false, "The schedule \"Nightly\" was not found.")]
        public void Start_WithoutScheduleOrReference_WritesErrorToMonitorLog(bool scheduleSaved, string message)
        {
            // The schedule names the reference "Missing", which is never saved. When the schedule
            // file is also deleted, the expected message is about the schedule, so the schedule is
            // looked up before the reference.
            ScheduleInstance instance = NewInstance("Missing");
            if (!scheduleSaved)
            {
                File.Delete(Path.Combine(Folder, Schedule.Directory, "Nightly.xml"));
            }

            Assert.False(instance.Start(Runner));

            Assert.Equal(InstanceStatus.Error, instance.Status);
            Assert.False(instance.IsRunning);
            // No process was started, so the exit code stays at -1.
            Assert.Equal(-1, instance.ExitCode);
            // Exactly one monitor-log line may hold the message, and that line must contain "E (".
            Assert.Contains("E (", MonitorText(instance).Split('\n').Single(l => l.Contains(message)));
        }
    }
}
