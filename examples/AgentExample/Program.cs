/*
 * Runs one scheduled session from the console and reports on it. The agent folder comes from the
 * first argument or the AgentDirectory setting, and the schedule is the one named by the second
 * argument or the first one the provider lists. The instance is queued, started with the
 * configured runner, then refreshed every half second until an end time is recorded. After that
 * the monitor log, session log, results and last-run record are printed. The exit code is 0 when
 * the instance completed, 1 when it did not, and 2 when no schedule was found.
 */
using System;
using System.Configuration;
using System.Globalization;
using System.IO;
using System.Threading;
using System.Xml;
using Obnevio.QuickFields.Agent;
using Obnevio.QuickFields.Agent.ComponentModel;
using Obnevio.QuickFields.Agent.Runtime;

namespace AgentExample
{
    /// <summary>
    /// Does the agent service's part for one run: loads a schedule and its session reference from
    /// the agent folder, runs one instance with the session runner, refreshes it until it ends and
    /// prints the status, the log, the results and the last run.
    /// Usage: AgentExample.exe [agentFolder [scheduleName]]
    /// </summary>
    internal static class Program
    {
        private class ConsoleLogger : IAgentLogger
        {
            /// <summary>
            /// Returns true for Error and Warning and false for every other message type.
            /// </summary>
            public bool AlwaysLogMessageOfType(LoggingMessageType messageType)
            {
                return messageType == LoggingMessageType.Error || messageType == LoggingMessageType.Warning;
            }

            public void LogMessage(string message, LoggingMessageType messageType, int eventId, int category)
            {
                Console.WriteLine("[agent {0}] {1}", messageType, message);
            }
        }

        private static int Main(string[] args)
        {
            string exeFolder = AppDomain.CurrentDomain.BaseDirectory;
            // Path.Combine returns the second part alone when it is rooted, so an absolute folder
            // argument replaces the executable's folder instead of being appended to it.
            AppInfo.BaseDirectory = Path.Combine(exeFolder, args.Length > 0 ? args[0] : ConfigurationManager.AppSettings["AgentDirectory"]);
            string runner = Path.Combine(exeFolder, ConfigurationManager.AppSettings["SessionRunner"]);
            // The setting is parsed as a whole number of seconds with the invariant culture; for
            // example "30" gives a 30-second inactivity limit that is passed to every Refresh
            // call.
            TimeSpan inactivity = TimeSpan.FromSeconds(int.Parse(ConfigurationManager.AppSettings["InactivitySeconds"], CultureInfo.InvariantCulture));
            // The service runs in its program files directory, so relative session paths resolve there.
            Environment.CurrentDirectory = AppInfo.BaseDirectory;
            AgentLogger.AddLogger(new ConsoleLogger());

            Schedule schedule = null;
            if (args.Length > 1)
            {
                schedule = ScheduleProvider.GetSchedule(args[1], false);
            }
            else
            {
                foreach (Schedule each in new ScheduleProvider().Schedules)
                {
                    // Keeps the first schedule enumerated; every later one is ignored.
                    schedule = schedule ?? each;
                }
            }
            if (schedule == null)
            {
                Console.WriteLine("No schedule {0}in {1}.", args.Length > 1 ? args[1] + " " : string.Empty, Path.Combine(AppInfo.BaseDirectory, Schedule.Directory));
                return 2;
            }
            // May be null; in that case the instance below gets a null session id and the
            // reference line prints "(not found)".
            SessionReference reference = SessionReferenceProvider.GetReference(schedule.SessionReferenceName);
            Console.WriteLine("Schedule:  {0} ({1}, options {2}), session reference {3}", schedule.Name, schedule.Trigger == null ? "no trigger" : schedule.Trigger.TriggerType.ToString(), schedule.Options, schedule.SessionReferenceName);
            Console.WriteLine("Reference: {0}", reference == null ? "(not found)" : reference.SessionFilePath);

            // The instance id is the UTC start time formatted to the millisecond as 17 digits, so
            // runs started at different milliseconds get different log file names.
            ScheduleInstance instance = new ScheduleInstance(schedule, "AgentExample", DateTime.UtcNow.ToString("yyyyMMddHHmmssfff", CultureInfo.InvariantCulture), reference == null ? null : reference.SessionId);
            // The queued status is set and written before Start, so the runner starts from an
            // instance already recorded as queued.
            instance.SetStatus(InstanceStatus.Queued);
            instance.WriteQueued();
            bool started = instance.Start(runner);
            Console.WriteLine("Started:   {0} {1}", started, instance.CommandLine);
            // Refresh until the runner has exited and its end has been recorded (or it was killed when idle).
            while (started && !instance.EndTime.HasValue)
            {
                // The half-second sleep keeps the loop to about two Refresh calls per second while
                // the runner works.
                Thread.Sleep(500);
                instance.Refresh(inactivity);
            }
            Console.WriteLine("Status:    {0}, exit code {1}, duration {2}", instance.Status, instance.ExitCode, instance.Duration);
            // Runs only after the loop, once the end is recorded or the runner never started.
            instance.Cleanup();

            Console.WriteLine("--- Monitor log");
            // The monitor log is read without an existence check, unlike the session log below,
            // which prints "(none)" when its file is absent.
            Console.Write(File.ReadAllText(OutputLogReferenceProvider.GetOutputLogFile(instance.ScheduleName, instance.InstanceId, OutputLogPart.Monitor).FullName));
            FileInfo log = OutputLogReferenceProvider.GetOutputLogFile(instance.ScheduleName, instance.InstanceId, OutputLogPart.Log);
            Console.WriteLine("--- Session log");
            Console.Write(log.Exists ? File.ReadAllText(log.FullName) : "(none)" + Environment.NewLine);

            Console.WriteLine("--- Results");
            Results results = instance.GetResults();
            if (results != null)
            {
                ResultsWrapper wrapper = new ResultsWrapper(results);
                Console.WriteLine("Session {0}: {1} documents, {2} pages created, {3} stored, {4} processing errors, {5:yyyy-MM-dd HH:mm:ss} to {6:yyyy-MM-dd HH:mm:ss}",
                    wrapper.SessionName, wrapper.DocumentsCreated, wrapper.PagesCreated, wrapper.StoredDocuments, wrapper.ProcessingErrors, wrapper.StartTime.ToUniversalTime(), wrapper.EndTime.ToUniversalTime());
            }

            Console.WriteLine("--- Last run");
            // Built as agent folder, then the last-run directory, then the schedule name plus the
            // last-run extension.
            string lastRunFile = Path.Combine(Path.Combine(AppInfo.BaseDirectory, LastRunData.Directory), schedule.Name + LastRunData.Extension);
            if (File.Exists(lastRunFile))
            {
                using (XmlReader reader = XmlReader.Create(lastRunFile, new XmlReaderSettings { IgnoreWhitespace = true }))
                {
                    LastRunData lastRun = new LastRunData();
                    // MoveToContent skips the XML declaration and whitespace so that ReadXml
                    // starts on the root element.
                    reader.MoveToContent();
                    lastRun.ReadXml(reader);
                    Console.WriteLine("Schedule {0}, instance {1}: {2}", lastRun.ScheduleId, lastRun.InstanceId, lastRun.StatusCode);
                }
            }
            return instance.Status == InstanceStatus.Completed ? 0 : 1;
        }
    }
}
