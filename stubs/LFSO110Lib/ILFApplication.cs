// Stands in for the repository's COM interop library LFSO110Lib: ILFApplication, the entry point to the servers.
namespace LFSO110Lib
{
    public interface ILFApplication
    {
        ILFCollection GetAllServers(bool includeSsl);

        object GetServerByName(string name);

        object GetSSLServerByName(string name);
    }
}
