/*
 * Turns the three run flags into one status code and writes it as an XML snapshot named after the
 * schedule. The snapshot goes in a folder under the agent's base directory, and the folder is
 * created on first use. A later run of the same schedule writes to the same path, so only the
 * latest outcome is kept.
 */
using System.IO;
using System.Text;
using System.Xml;
using Obnevio.QuickFields.Agent.ComponentModel;

namespace Obnevio.QuickFields.Agent.Runtime
{
    /// <summary>
    /// Records the outcome of a schedule's last run as Snapshots\&lt;schedule&gt;.xml, replacing
    /// the one before.
    /// </summary>
    public static class LastRunWriter
    {
        public static void WriteLastRun(string scheduleName, string instanceId, bool hadErrors, bool inactive, bool killed)
        {
            LastRunStatusCode statusCode = LastRunStatusCode.None;
            if (hadErrors)
            {
                statusCode |= LastRunStatusCode.Error;
            }
            if (inactive)
            {
                statusCode |= LastRunStatusCode.Inactive;
            }
            if (killed)
            {
                statusCode |= LastRunStatusCode.Killed;
            }
            // The flags combine. For example, hadErrors and killed give Error|Killed. Success is
            // used only when no flag is set, so it never appears together with the others.
            if (statusCode == LastRunStatusCode.None)
            {
                statusCode = LastRunStatusCode.Success;
            }

            DirectoryInfo folder = new DirectoryInfo(Path.Combine(AppInfo.BaseDirectory, LastRunData.Directory));
            if (!folder.Exists)
            {
                folder.Create();
            }
            XmlWriterSettings settings = new XmlWriterSettings();
            settings.Indent = true;
            settings.Encoding = Encoding.UTF8;
            // XmlWriter.Create with a path creates the file or overwrites it. Disposing the writer
            // at the end of the using block flushes the XML to disk.
            using (XmlWriter writer = XmlWriter.Create(Path.Combine(folder.FullName, scheduleName + LastRunData.Extension), settings))
            {
                new LastRunData(scheduleName, instanceId, statusCode).WriteXml(writer);
            }
        }
    }
}
