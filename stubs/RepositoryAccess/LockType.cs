// Stands in for the repository SDK's lock kinds (Obnevio.RepositoryAccess.LockType).
namespace Obnevio.RepositoryAccess
{
    public enum LockType
    {
        Read,
        Write,
    }
}
