/*
 * Gives each agent test a new temporary agent folder, plus helpers that write schedule,
 * session-reference and other files into it. xUnit builds a new test-class instance for every
 * test, so the constructor runs once per test: it makes a GUID-named folder under the temp
 * directory and points the process-wide AppInfo.BaseDirectory at it. Dispose then removes the
 * folder. SaveSchedule and SaveReference serialize model objects through their own WriteXml into
 * the folders the agent providers read, so a test can set up state on disk and then query it.
 */
using System;
using System.IO;
using System.Text;
using System.Xml;
using Obnevio.QuickFields.Agent;
using Obnevio.QuickFields.Agent.ComponentModel;
using Xunit;

namespace Obnevio.QuickFields.Tests.Agent
{
    [CollectionDefinition("Agent", DisableParallelization = true)]
    public class AgentCollection { }

    /// <summary>
    /// Gives each test its own agent folder (AppInfo.BaseDirectory is process-wide, so the Agent
    /// tests share one collection).
    /// </summary>
    public abstract class AgentTestBase : IDisposable
    {
        protected readonly string Folder;

        protected AgentTestBase()
        {
            // The "N" format gives 32 hex digits with no hyphens, so every test gets a folder no
            // other test uses.
            Folder = Path.Combine(Path.GetTempPath(), "AgentTests", Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(Folder);
            AppInfo.BaseDirectory = Folder;
        }

        public void Dispose()
        {
            // Deletion is recursive, and an IOException is ignored so that a leftover folder never
            // fails a test that has already passed.
            try { Directory.Delete(Folder, true); } catch (IOException) { }
        }

        protected static string ToXml(Action<XmlWriter> write)
        {
            StringBuilder text = new StringBuilder();
            // The writer is disposed before the builder is read, so all buffered output has
            // reached the text by the time it is returned.
            using (XmlWriter writer = XmlWriter.Create(text, new XmlWriterSettings { Indent = true, OmitXmlDeclaration = true }))
            {
                write(writer);
            }
            return text.ToString();
        }

        protected string SaveFile(string relativePath, string content)
        {
            string path = Path.Combine(Folder, relativePath);
            // Parent folders are made first, so a relative path such as
            // SessionLogs/Nightly/run1.error can be written into an empty test folder.
            Directory.CreateDirectory(Path.GetDirectoryName(path));
            File.WriteAllText(path, content);
            return path;
        }

        protected void SaveSchedule(string name, string referenceName, Trigger trigger)
        {
            Schedule schedule = new Schedule { Name = name, SessionReferenceName = referenceName, Trigger = trigger };
            // The file lands under Schedule.Directory as the schedule name plus
            // Schedule.Extension, which is where ScheduleProvider looks it up.
            SaveFile(Path.Combine(Schedule.Directory, name + Schedule.Extension), ToXml(w => schedule.WriteXml(w, null)));
        }

        protected void SaveReference(string name, string sessionPath)
        {
            // SessionName repeats the reference name and SessionId is fixed at "7"; other tests
            // assert these values after reading the file back.
            SessionReference reference = new SessionReference { Name = name, SessionName = name, SessionId = "7", SessionFilePath = sessionPath };
            SaveFile(Path.Combine(SessionReference.Directory, name + SessionReference.Extension), ToXml(w => reference.WriteXml(w, null)));
        }
    }
}
