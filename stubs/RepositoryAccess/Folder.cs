// Stands in for the repository SDK's folder lookups (Obnevio.RepositoryAccess.Folder).
using System;
using System.Linq;
using Obnevio.RepositoryAccess.Store;

namespace Obnevio.RepositoryAccess
{
    public static class Folder
    {
        public static FolderInfo GetFolderInfo(string path, ISession session)
        {
            Session s = Session.From(session);
            RepositoryStore store = s.Require();
            lock (store.SyncRoot)
            {
                EntryRecord entry = store.FindPath(path);
                if (entry == null || (entry.Type != EntryType.Folder && entry.Type != EntryType.Series))
                {
                    throw new ObjectNotFoundException("Folder '" + path + "' not found.");
                }
                return new FolderInfo(s, entry.Id);
            }
        }

        public static FolderInfo GetFolderInfo(int id, ISession session)
        {
            Session s = Session.From(session);
            RepositoryStore store = s.Require();
            lock (store.SyncRoot)
            {
                EntryRecord entry = store.FindEntry(id);
                if (entry == null || (entry.Type != EntryType.Folder && entry.Type != EntryType.Series))
                {
                    throw new ObjectNotFoundException("Folder " + id + " not found.");
                }
                return new FolderInfo(s, id);
            }
        }

        /// <summary>Creates the last folder of a path whose parent exists.</summary>
        public static int Create(string path, string volume, EntryNameOption option, ISession session)
        {
            RepositoryStore store = Session.From(session).Require();
            lock (store.SyncRoot)
            {
                string[] parts = path.Split(new[] { '\\' }, StringSplitOptions.RemoveEmptyEntries);
                if (parts.Length == 0)
                {
                    throw new ArgumentException("No folder name in '" + path + "'.");
                }
                EntryRecord parent = store.FindPath(string.Join("\\", parts.Take(parts.Length - 1)));
                if (parent == null)
                {
                    throw new ObjectNotFoundException("The parent folder of '" + path + "' was not found.");
                }
                EntryRecord folder = store.AddEntry(parent.Id, parts[parts.Length - 1].Trim(), EntryType.Folder, option);
                folder.Volume = string.IsNullOrEmpty(volume) ? store.Data.Volumes.FirstOrDefault() : volume;
                store.Commit();
                return folder.Id;
            }
        }
    }
}
