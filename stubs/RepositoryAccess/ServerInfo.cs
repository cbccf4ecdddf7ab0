// Stands in for the repository SDK's server description (Obnevio.RepositoryAccess.ServerInfo).
namespace Obnevio.RepositoryAccess
{
    public class ServerInfo
    {
        internal ServerInfo(string name, string serial)
        {
            Name = name;
            Serial = serial;
        }

        public string Name { get; private set; }

        public string Serial { get; private set; }
    }
}
