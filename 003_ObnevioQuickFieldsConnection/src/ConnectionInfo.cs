/*
 * Carries the server, the database (exposed as Repository), the user and the SSL flag from a
 * ConnectionStringParts; the password, the session key and the other flags are not kept.
 */
namespace Obnevio.QuickFields.Connection
{
    public sealed class ConnectionInfo
    {
        public ConnectionInfo(ConnectionStringParts parts)
        {
            Server = parts.Server;
            Repository = parts.Database;
            User = parts.User;

            UseSSL = parts.UseSSL;
        }

        public string Repository { get; private set; }
        public string Server { get; private set; }
        public string User { get; private set; }
        public bool UseSSL { get; private set; }
    }
}
