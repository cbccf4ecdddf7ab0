// Stands in for a repository server's own settings: the directory server it signs users in through.
namespace Obnevio.RepositoryAccess.Store
{
    public class ServerSettings
    {
        public string DirectoryServer { get; set; }

        public string Realm { get; set; }
    }
}
