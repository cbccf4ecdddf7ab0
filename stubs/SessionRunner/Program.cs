// Stand-in for the session-runner program that the agent starts for each schedule instance
// (002 ScheduleInstance.FormatCommandLine): it takes the same switches, opens the legacy session
// file named last, writes the log, error, summary and results files where the switches say, and
// exits. It has no capture engine, so it captures and stores nothing and counts what it did: zero.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Threading;
using System.Xml;
using System.Xml.Linq;

namespace SessionRunner
{
    internal static class Program
    {
        private static readonly string[] ValueSwitches = { "o", "os", "errorFile", "summaryFile", "ci" };

        private static int Main(string[] args)
        {
            Dictionary<string, string> switches = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
            string sessionPath = null;
            for (int i = 0; i < args.Length; i++)
            {
                if (args[i].StartsWith("-", StringComparison.Ordinal) && i < args.Length - 1)
                {
                    string name = args[i].Substring(1);
                    string value = string.Empty;
                    // -o/-os/-errorFile/-summaryFile/-ci always take a value; -u and -s take a
                    // password cipher only when one follows before the session path.
                    bool takesValue = ValueSwitches.Contains(name, StringComparer.OrdinalIgnoreCase)
                        || ((name == "u" || name == "s") && i + 2 < args.Length && !args[i + 1].StartsWith("-", StringComparison.Ordinal));
                    if (takesValue)
                    {
                        value = args[++i];
                    }
                    switches[name] = value;
                }
                else
                {
                    sessionPath = args[i];
                }
            }

            string culture;
            if (switches.TryGetValue("ci", out culture) && culture.Length > 0)
            {
                Thread.CurrentThread.CurrentCulture = Thread.CurrentThread.CurrentUICulture = new CultureInfo(culture);
            }

            DateTime start = DateTime.UtcNow;
            List<string> errors = new List<string>();
            string sessionName = sessionPath == null ? string.Empty : Path.GetFileNameWithoutExtension(sessionPath);
            int documentClasses = 0;
            using (StreamWriter log = CreateWriter(switches, "o"))
            {
                Log(log, "Session runner started: scan pages {0}, store documents {1}.", switches.ContainsKey("u"), switches.ContainsKey("s"));
                if (!switches.ContainsKey("u") && !switches.ContainsKey("s"))
                {
                    errors.Add("Neither -u (scan pages) nor -s (store documents) was given.");
                }
                if (string.IsNullOrEmpty(sessionPath) || !File.Exists(sessionPath))
                {
                    errors.Add(string.Format(CultureInfo.InvariantCulture, "The session file \"{0}\" was not found.", sessionPath));
                }
                else
                {
                    try
                    {
                        XElement session = XElement.Load(sessionPath);
                        XElement name = session.Element("Name");
                        if (name != null && name.Value.Length > 0)
                        {
                            sessionName = name.Value;
                        }
                        XElement classManager = session.Element("QFClassManager");
                        documentClasses = classManager == null ? 0 : classManager.Elements("DocumentClass").Count();
                        Log(log, "Opened session \"{0}\" with {1} document class(es).", sessionName, documentClasses);
                        Log(log, "No capture engine is present: no pages were scanned and no documents were stored.");
                    }
                    catch (XmlException ex)
                    {
                        errors.Add(string.Format(CultureInfo.InvariantCulture, "The session file \"{0}\" could not be read: {1}", sessionPath, ex.Message));
                    }
                }
                foreach (string error in errors)
                {
                    Log(log, "Error: {0}", error);
                }
                Log(log, "Session runner finished.");
            }
            DateTime end = DateTime.UtcNow;

            using (StreamWriter errorFile = CreateWriter(switches, "errorFile"))
            {
                foreach (string error in errors)
                {
                    errorFile.WriteLine(error);
                }
            }

            using (StreamWriter summary = CreateWriter(switches, "summaryFile"))
            {
                summary.WriteLine("Session: {0}", sessionName);
                summary.WriteLine("Document classes: {0}", documentClasses);
                summary.WriteLine("Documents created: 0");
                summary.WriteLine("Pages created: 0");
                summary.WriteLine("Errors: {0}", errors.Count);
                summary.WriteLine("Duration: {0}", end - start);
            }

            string resultsPath;
            if (switches.TryGetValue("os", out resultsPath) && resultsPath.Length > 0)
            {
                string time = "yyyy-MM-dd HH:mm:ss";
                XElement results = new XElement("SessionResults",
                    Item("Name", sessionName),
                    Item("Start Time", start.ToString(time, CultureInfo.InvariantCulture)),
                    Item("End Time", end.ToString(time, CultureInfo.InvariantCulture)),
                    Item("Duration", (end - start).Ticks.ToString(CultureInfo.InvariantCulture)),
                    Item("Documents Created", "0"),
                    Item("Pages Created", "0"),
                    Item("Unidentified Documents", "0"),
                    Item("Processing Errors", errors.Count.ToString(CultureInfo.InvariantCulture)),
                    Item("Processing Warnings", "0"),
                    Item("Stored Documents", "0"),
                    Item("Unstored Documents", "0"),
                    Item("Storage Errors", "0"),
                    Item("Storage Warnings", "0"),
                    Item("PPM", "0"),
                    Item("Remaining Documents", "0"),
                    Item("Remaining Pages", "0"),
                    Item("Invalid Documents", "0"));
                Directory.CreateDirectory(Path.GetDirectoryName(Path.GetFullPath(resultsPath)));
                results.Save(resultsPath);
            }
            return errors.Count == 0 ? 0 : 1;
        }

        private static XElement Item(string name, string value)
        {
            return new XElement("Item", new XAttribute("Name", name), new XAttribute("Value", value));
        }

        /// <summary>
        /// Opens the file named by the switch, or a writer that discards everything without one.
        /// </summary>
        private static StreamWriter CreateWriter(Dictionary<string, string> switches, string name)
        {
            string path;
            if (!switches.TryGetValue(name, out path) || path.Length == 0)
            {
                return new StreamWriter(Stream.Null);
            }
            Directory.CreateDirectory(Path.GetDirectoryName(Path.GetFullPath(path)));
            return new StreamWriter(path, false);
        }

        private static void Log(StreamWriter log, string format, params object[] args)
        {
            log.WriteLine("{0} {1}", DateTime.UtcNow.ToString("yyyy-MM-dd HH:mm:ss", CultureInfo.InvariantCulture), string.Format(CultureInfo.InvariantCulture, format, args));
            log.Flush();
        }
    }
}
