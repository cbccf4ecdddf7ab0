// Stands in for the repository SDK's shortcut description (Obnevio.RepositoryAccess.ShortcutInfo).
namespace Obnevio.RepositoryAccess
{
    public class ShortcutInfo : EntryInfo
    {
        public EntryType TargetType { get; internal set; }
    }
}
