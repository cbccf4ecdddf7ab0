// Stands in for the repository SDK's tag interface (Obnevio.RepositoryAccess.ITagInfo).
namespace Obnevio.RepositoryAccess
{
    public interface ITagInfo
    {
        int Id { get; }

        string Name { get; }
    }
}
