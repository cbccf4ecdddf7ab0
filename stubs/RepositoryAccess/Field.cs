// Stands in for the repository SDK's field lookups (Obnevio.RepositoryAccess.Field).
using Obnevio.RepositoryAccess.Store;

namespace Obnevio.RepositoryAccess
{
    public static class Field
    {
        public static FieldInfo GetInfo(string name, ISession session)
        {
            RepositoryStore store = Session.From(session).Require();
            lock (store.SyncRoot)
            {
                FieldRecord field = store.FindField(name) ?? throw new ObjectNotFoundException("Field '" + name + "' not found.");
                return new FieldInfo(field);
            }
        }

        public static FieldInfo GetInfo(int id, ISession session)
        {
            RepositoryStore store = Session.From(session).Require();
            lock (store.SyncRoot)
            {
                FieldRecord field = store.Data.Fields.Find(f => f.Id == id) ?? throw new ObjectNotFoundException("Field " + id + " not found.");
                return new FieldInfo(field);
            }
        }

        /// <summary>Every field of the repository.</summary>
        public static System.Collections.Generic.List<FieldInfo> EnumAll(ISession session)
        {
            RepositoryStore store = Session.From(session).Require();
            lock (store.SyncRoot)
            {
                return store.Data.Fields.ConvertAll(f => new FieldInfo(f));
            }
        }
    }
}
