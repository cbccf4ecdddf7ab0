// Stands in for the repository's COM interop library LFSO110Lib: LFTag, a tag of the on-disk store.
using Obnevio.RepositoryAccess.Store;

namespace LFSO110Lib
{
    public class LFTag : ILFTag
    {
        private readonly TagRecord record;

        public LFTag(TagRecord record)
        {
            this.record = record;
        }

        public int ID
        {
            get { return record.Id; }
        }

        public string Name
        {
            get { return record.Name; }
        }

        public string Description
        {
            get { return record.Description; }
        }

        public bool IsSecure
        {
            get { return record.IsSecure; }
        }
    }
}
