// Stands in for the repository SDK's tag lookups (Obnevio.RepositoryAccess.Tag).
using Obnevio.RepositoryAccess.Store;

namespace Obnevio.RepositoryAccess
{
    public static class Tag
    {
        public static TagInfo GetInfo(string name, ISession session)
        {
            RepositoryStore store = Session.From(session).Require();
            lock (store.SyncRoot)
            {
                TagRecord tag = store.FindTag(name) ?? throw new ObjectNotFoundException("Tag '" + name + "' not found.");
                return new TagInfo(tag);
            }
        }

        public static TagReader EnumAll(ISession session)
        {
            RepositoryStore store = Session.From(session).Require();
            lock (store.SyncRoot)
            {
                return new TagReader(store.Data.Tags.ConvertAll(t => (ITagInfo)new TagInfo(t)));
            }
        }
    }
}
