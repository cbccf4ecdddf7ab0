// Stands in for the repository SDK's repository description (Obnevio.RepositoryAccess.RepositoryInfo).
namespace Obnevio.RepositoryAccess
{
    public class RepositoryInfo
    {
        private readonly ServerInfo server;

        internal RepositoryInfo(string name, string serial)
        {
            Name = name;
            server = new ServerInfo(serial);
        }

        public string Name { get; private set; }

        public ServerInfo GetServer()
        {
            return server;
        }
    }
}
