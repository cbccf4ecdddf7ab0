// Stands in for the repository SDK's listing columns (Obnevio.RepositoryAccess.SystemColumn).
namespace Obnevio.RepositoryAccess
{
    public enum SystemColumn
    {
        CreationTime,
        EntryId,
        Name,
        Flags,
        ShortcutTargetId,
        NumChildren,
        EntryType,
        ParentFullPath,
    }
}
