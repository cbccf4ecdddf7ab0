using System.IO;
using System.Xml;
using Obnevio.QuickFields.Agent.ComponentModel;

namespace Obnevio.QuickFields.Agent.Runtime
{
    /// <summary>
    /// Builds LastRunData from each last-run file.
    /// </summary>
    public class LastRunReader : AgentFileEnumerator<LastRunData>
    {
        public LastRunReader(FileInfo[] files)
            : base(files)
        { }

        protected override LastRunData ReadFile(FileInfo file, XmlReader reader)
        {
            return LastRunData.Create(file, reader);
        }
    }
}
