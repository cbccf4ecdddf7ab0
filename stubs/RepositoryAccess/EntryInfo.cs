// Stands in for the repository SDK's entry description (Obnevio.RepositoryAccess.EntryInfo).
namespace Obnevio.RepositoryAccess
{
    public class EntryInfo
    {
        public int Id { get; internal set; }

        public string Name { get; internal set; }

        public EntryType EntryType { get; internal set; }

        public int ParentId { get; internal set; }

        public string Path { get; internal set; }
    }
}
