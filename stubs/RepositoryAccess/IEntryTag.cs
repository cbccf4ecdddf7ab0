// Stands in for the repository SDK's tag on an entry (Obnevio.RepositoryAccess.IEntryTag).
namespace Obnevio.RepositoryAccess
{
    public interface IEntryTag
    {
        int TagId { get; }

        string Comment { get; }
    }
}
