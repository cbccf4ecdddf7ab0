// Stands in for the repository SDK's link types (Obnevio.RepositoryAccess.EntryLinkType).
using System.Collections.Generic;
using Obnevio.RepositoryAccess.Store;

namespace Obnevio.RepositoryAccess
{
    public class EntryLinkType
    {
        public int Id { get; private set; }

        public string SourceLabel { get; private set; }

        public static Reader EnumAll(ISession session)
        {
            RepositoryStore store = Session.From(session).Require();
            lock (store.SyncRoot)
            {
                return new Reader(store.Data.LinkTypes.ConvertAll(l => new EntryLinkType { Id = l.Id, SourceLabel = l.SourceLabel }));
            }
        }

        /// <summary>Reads the link types one at a time.</summary>
        public class Reader
        {
            private readonly List<EntryLinkType> items;
            private int index = -1;

            internal Reader(List<EntryLinkType> items)
            {
                this.items = items;
            }

            public EntryLinkType Item => items[index];

            public bool Read()
            {
                return ++index < items.Count;
            }
        }
    }
}
