// Stands in for the repository SDK's session interface (Obnevio.RepositoryAccess.ISession).
namespace Obnevio.RepositoryAccess
{
    public interface ISession
    {
        bool IsConnected { get; }
    }
}
