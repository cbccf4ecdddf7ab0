// Stands in for the repository SDK's entry lookups (Obnevio.RepositoryAccess.Entry).
using Obnevio.RepositoryAccess.Store;

namespace Obnevio.RepositoryAccess
{
    public static class Entry
    {
        public static EntryInfo GetEntryInfo(int id, ISession session)
        {
            RepositoryStore store = Session.From(session).Require();
            lock (store.SyncRoot)
            {
                EntryRecord entry = store.GetEntry(id);
                EntryInfo info = entry.Type == EntryType.Shortcut
                    ? new ShortcutInfo { TargetType = store.GetEntry(entry.ShortcutTargetId ?? 0).Type }
                    : new EntryInfo();
                info.EntryType = entry.Type;
                info.ParentId = entry.ParentId;
                return info;
            }
        }

        public static void Delete(int id, ISession session)
        {
            RepositoryStore store = Session.From(session).Require();
            lock (store.SyncRoot)
            {
                store.GetEntry(id);
                store.RemoveEntry(id);
                store.Commit();
            }
        }

        /// <summary>Moves an entry into another folder, keeping its name (the options apply when it is taken).</summary>
        public static void Move(int id, int folderId, EntryNameOption option, ISession session)
        {
            RepositoryStore store = Session.From(session).Require();
            lock (store.SyncRoot)
            {
                EntryRecord entry = store.GetEntry(id);
                EntryRecord added = store.AddEntry(folderId, entry.Name, entry.Type, option);
                store.Data.Entries.Remove(added);
                entry.ParentId = folderId;
                entry.Name = added.Name;
                store.Commit();
            }
        }
    }
}
