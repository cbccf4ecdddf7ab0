// Stands in for the repository SDK's server and repository address (Obnevio.RepositoryAccess.RepositoryRegistration).
namespace Obnevio.RepositoryAccess
{
    public class RepositoryRegistration
    {
        public RepositoryRegistration(string server, string repository)
        {
            Server = server;
            Repository = repository;
        }

        public string Server { get; private set; }

        public string Repository { get; private set; }

        public bool UseTls { get; set; }
    }
}
