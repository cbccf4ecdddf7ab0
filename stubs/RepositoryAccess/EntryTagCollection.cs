// Stands in for the repository SDK's tags of an entry (Obnevio.RepositoryAccess.EntryTagCollection).
using System.Collections.Generic;
using System.Collections.ObjectModel;

namespace Obnevio.RepositoryAccess
{
    public class EntryTagCollection : ReadOnlyCollection<IEntryTag>
    {
        internal EntryTagCollection(IList<IEntryTag> tags)
            : base(tags)
        {
        }

        internal class EntryTag : IEntryTag
        {
            public int TagId { get; set; }

            public string Comment { get; set; }
        }
    }
}
