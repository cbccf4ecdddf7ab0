// Stands in for the repository SDK's document lookups (Obnevio.RepositoryAccess.Document).
using Obnevio.RepositoryAccess.Store;

namespace Obnevio.RepositoryAccess
{
    public static class Document
    {
        public static DocumentInfo GetDocumentInfo(int id, ISession session)
        {
            Session s = Session.From(session);
            RepositoryStore store = s.Require();
            lock (store.SyncRoot)
            {
                EntryRecord entry = store.FindEntry(id);
                if (entry == null || entry.Type != EntryType.Document)
                {
                    throw new ObjectNotFoundException("Document " + id + " not found.");
                }
                return new DocumentInfo(s, entry);
            }
        }

        public static DocumentInfo GetDocumentInfo(FolderInfo folder, string name, ISession session)
        {
            Session s = Session.From(session);
            RepositoryStore store = s.Require();
            lock (store.SyncRoot)
            {
                EntryRecord entry = store.FindChild(folder.Id, name);
                if (entry == null || entry.Type != EntryType.Document)
                {
                    throw new ObjectNotFoundException("Document '" + name + "' not found.");
                }
                return new DocumentInfo(s, entry);
            }
        }
    }
}
