// Stands in for the repository SDK's entry description (Obnevio.RepositoryAccess.EntryInfo).
namespace Obnevio.RepositoryAccess
{
    public class EntryInfo
    {
        public EntryType EntryType { get; internal set; }

        public int ParentId { get; internal set; }
    }
}
