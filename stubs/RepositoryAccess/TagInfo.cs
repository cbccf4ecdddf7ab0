// Stands in for the repository SDK's tag definition (Obnevio.RepositoryAccess.TagInfo).
using Obnevio.RepositoryAccess.Store;

namespace Obnevio.RepositoryAccess
{
    public class TagInfo : ITagInfo
    {
        internal TagInfo(TagRecord record)
        {
            Id = record.Id;
            Name = record.Name;
            Description = record.Description;
            WatermarkText = record.WatermarkText;
            IsSecure = record.IsSecure;
        }

        public int Id { get; private set; }
        public string Name { get; private set; }
        public string Description { get; private set; }
        public string WatermarkText { get; private set; }
        public bool IsSecure { get; private set; }
    }
}
