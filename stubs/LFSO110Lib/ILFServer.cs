// Stands in for the repository's COM interop library LFSO110Lib: ILFServer, a repository server.
namespace LFSO110Lib
{
    public interface ILFServer
    {
        string Name { get; }

        ILFCollection GetAllDatabases();

        ILFDatabase GetDatabaseByName(string name);
    }
}
