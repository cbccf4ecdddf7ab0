using System.Collections.Generic;
using System.IO;
using Obnevio.QuickFields.Agent.ComponentModel;

namespace Obnevio.QuickFields.Agent.Runtime
{
    /// <summary>
    /// Reads the last runs that LastRunWriter records under Snapshots.
    /// </summary>
    public class LastRunProvider : AgentDirectoryReaderBase<LastRunData>
    {
        public LastRunProvider()
            : base(LastRunData.Directory, LastRunData.FileFilter)
        {
        }

        public override IItemReader CreateReader()
        {
            return new LastRunReader(Files);
        }

        protected override IEnumerator<LastRunData> CreateEnumerator(FileInfo[] files)
        {
            return new LastRunReader(files);
        }
    }
}
