// Stands in for the repository SDK's listing filter (Obnevio.RepositoryAccess.EntryTypeFilter).
namespace Obnevio.RepositoryAccess
{
    public enum EntryTypeFilter
    {
        Any,
        FoldersOnly,
    }
}
