// Stands in for the repository SDK's entry kinds (Obnevio.RepositoryAccess.EntryType), numbered as listings give them.
namespace Obnevio.RepositoryAccess
{
    public enum EntryType
    {
        Document = -2,
        Shortcut = -1,
        Folder = 0,
        Series = 1,
    }
}
