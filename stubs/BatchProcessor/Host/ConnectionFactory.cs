// Stands in for the batch-processing designer: ConnectionFactory, which opens a repository connection
// (LFSO110Lib) for a connection's values.
using LFSO110Lib;

namespace Obnevio.BatchProcessor
{
    public class ConnectionFactory
    {
        public object CreateDirectConnection(ConnectionInfo info)
        {
            ILFApplication application = new LFApplicationClass();
            ILFServer server = (ILFServer)(info.UseSSL ? application.GetSSLServerByName(info.Server) : application.GetServerByName(info.Server));
            ILFDatabase database = server.GetDatabaseByName(info.Repository);
            LFConnectionClass connection = new LFConnectionClass();
            connection.UserName = info.User;
            connection.Password = info.Password;
            connection.Create(database);
            return connection;
        }
    }
}
