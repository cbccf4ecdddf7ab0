// Stands in for the batch-processing designer: ConnectionInfo, a connection profile's values as the connection
// factory reads them.
namespace Obnevio.BatchProcessor
{
    public class ConnectionInfo
    {
        public ConnectionInfo(ConnectionProfile profile)
        {
            Server = profile.Server;
            Repository = profile.Repository;
            User = profile.User;
            Password = profile.Password == null ? string.Empty : profile.Password.Decrypt();
            UseSSL = profile.UseSSL;
        }

        public string Server { get; private set; }

        public string Repository { get; private set; }

        public string User { get; private set; }

        public string Password { get; private set; }

        public bool UseSSL { get; private set; }
    }
}
