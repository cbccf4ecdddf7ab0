/*
 * Parses each result file into Results, taking its identity from where the file sits.
 */
using System.Xml;
using System.IO;
using Obnevio.QuickFields.Agent.ComponentModel;

namespace Obnevio.QuickFields.Agent.Runtime
{
    public class ResultsReader : AgentFileEnumerator<Results>
    {
        public ResultsReader(string transferFile)
            : base(transferFile)
        { }

        public ResultsReader(FileInfo[] results)
            : base(results)
        { }

        public ResultsReader(string[] results)
            : base(results)
        { }

        /// <summary>
        /// For SessionResults/Nightly/42.xml the schedule is "Nightly" and the instance id is "42",
        /// the same layout that GetResult builds.
        /// </summary>
        protected override Results ReadFile(FileInfo file, XmlReader reader)
        {
            string schedule = file.Directory.Name;
            string instanceId = Path.GetFileNameWithoutExtension(file.Name);

            return Results.Create(schedule, instanceId, reader, null, null);
        }
    }
}
