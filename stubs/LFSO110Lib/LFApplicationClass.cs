// Stands in for the repository's COM interop library LFSO110Lib: LFApplicationClass, the servers of the on-disk
// store (each server folder answers plain and SSL connections).
using System.Linq;
using Obnevio.RepositoryAccess.Store;

namespace LFSO110Lib
{
    public class LFApplicationClass : ILFApplication
    {
        public ILFCollection GetAllServers(bool includeSsl)
        {
            return new LFCollection(RepositoryStore.GetServers().Select(s => (object)new LFServer(s)));
        }

        public object GetServerByName(string name)
        {
            if (string.IsNullOrEmpty(name) || !RepositoryStore.GetServers().Any(s => string.Equals(s, name, System.StringComparison.OrdinalIgnoreCase)))
            {
                throw LFErrors.Create(LFErrors.EntryNotFound, "Server '" + name + "' not found.");
            }
            return new LFServer(name);
        }

        public object GetSSLServerByName(string name)
        {
            return GetServerByName(name);
        }
    }
}
