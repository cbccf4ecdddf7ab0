// Stands in for the batch-processing designer: ThunkedServerList, the names of the repository servers known on
// this machine.
using System.Collections.Generic;
using LFSO110Lib;

namespace Obnevio.BatchProcessor
{
    public class ThunkedServerList
    {
        private readonly bool includeSsl;

        public ThunkedServerList(bool includeSsl)
        {
            this.includeSsl = includeSsl;
        }

        public IEnumerable<string> GetServers()
        {
            List<string> names = new List<string>();
            ILFCollection servers = new LFApplicationClass().GetAllServers(includeSsl);
            for (int i = 1; i <= servers.Count; i++)
            {
                names.Add(((ILFServer)servers[i]).Name);
            }
            return names;
        }
    }
}
