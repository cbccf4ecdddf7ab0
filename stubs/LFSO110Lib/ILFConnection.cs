// Stands in for the repository's COM interop library LFSO110Lib: ILFConnection, a signed-in connection.
namespace LFSO110Lib
{
    public interface ILFConnection
    {
        ILFDatabase Database { get; }

        string DatabaseName { get; }

        string UserName { get; }

        string SID { get; }

        ILFCollection GetAuthorizedTags();
    }
}
