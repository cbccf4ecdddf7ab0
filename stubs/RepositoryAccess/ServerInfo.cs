// Stands in for the repository SDK's server description (Obnevio.RepositoryAccess.ServerInfo).
namespace Obnevio.RepositoryAccess
{
    public class ServerInfo
    {
        internal ServerInfo(string serial)
        {
            Serial = serial;
        }

        public string Serial { get; private set; }
    }
}
