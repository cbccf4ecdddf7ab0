// Stands in for the repository SDK's server lookups (Obnevio.RepositoryAccess.Server): the repository servers this
// machine knows (the server folders of the store) and their repositories.
using System.Collections.Generic;
using System.Linq;
using Obnevio.RepositoryAccess.Store;

namespace Obnevio.RepositoryAccess
{
    public static class Server
    {
        public static List<string> EnumServers()
        {
            return RepositoryStore.GetServers().ToList();
        }

        public static List<string> EnumRepositories(string server)
        {
            return RepositoryStore.GetRepositories(server).ToList();
        }

        /// <summary>Whether the server signs users in through a directory server, and its address and realm.</summary>
        public static bool GetDirectoryServer(string server, bool useTls, out string address, out string realm)
        {
            ServerSettings settings = RepositoryStore.GetServerSettings(server);
            address = settings?.DirectoryServer == null ? null : (useTls ? "https://" : "http://") + settings.DirectoryServer;
            realm = settings?.Realm;
            return settings?.DirectoryServer != null;
        }
    }
}
