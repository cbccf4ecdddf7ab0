/*
 * Turns each schedule file into a Schedule for the schedule provider. Each file and an XmlReader
 * over it are handed to Schedule.Create.
 */
using System.IO;
using System.Xml;
using Obnevio.QuickFields.Agent.ComponentModel;

namespace Obnevio.QuickFields.Agent.Runtime
{
    /// <summary>
    /// Builds a Schedule from each schedule file.
    /// </summary>
    public class ScheduleReader : AgentFileEnumerator<Schedule>
    {
        public ScheduleReader(FileInfo[] files)
            : base(files)
        { }

        /// <summary>
        /// Called by the AgentFileEnumerator base for each file, which yields whatever this
        /// returns.
        /// </summary>
        protected override Schedule ReadFile(FileInfo file, XmlReader reader)
        {
            return Schedule.Create(file, reader);
        }
    }
}
