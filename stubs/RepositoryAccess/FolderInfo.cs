// Stands in for the repository SDK's folder (Obnevio.RepositoryAccess.FolderInfo).
using System;
using System.Linq;
using Obnevio.RepositoryAccess.Store;

namespace Obnevio.RepositoryAccess
{
    public class FolderInfo : IDisposable
    {
        internal FolderInfo(Session session, int id)
        {
            Session = session;
            Id = id;
        }

        public int Id { get; private set; }

        internal Session Session { get; private set; }

        /// <summary>Lists the folder's children (folders first, then by name), with the columns the settings ask for.</summary>
        public FolderListing OpenFolderListing(EntryListingSettings settings, int rowsPerFetch)
        {
            RepositoryStore store = Session.Require();
            lock (store.SyncRoot)
            {
                var rows = store.GetChildren(Id)
                    .Where(e => settings.IncludeShortcuts || e.Type != EntryType.Shortcut)
                    .Where(e => settings.EntryFilter != EntryTypeFilter.FoldersOnly || e.Type == EntryType.Folder || e.Type == EntryType.Series
                        || (e.Type == EntryType.Shortcut && store.FindEntry(e.ShortcutTargetId ?? 0)?.Type == EntryType.Folder))
                    .OrderBy(e => e.Type == EntryType.Document ? 1 : 0).ThenBy(e => e.Name, StringComparer.OrdinalIgnoreCase)
                    .Select(e => settings.Columns.ToDictionary(c => c, c => ColumnValue(store, e, c, settings)))
                    .ToList();
                return new FolderListing(rows);
            }
        }

        public void Dispose()
        {
        }

        /// <summary>The boxed value of one column: Flags, EntryType and EntryId are int, NumChildren is bool (whether the
        /// entry has children), ShortcutTargetId is null unless the entry is a shortcut.</summary>
        private static object ColumnValue(RepositoryStore store, EntryRecord entry, SystemColumn column, EntryListingSettings settings)
        {
            switch (column)
            {
                case SystemColumn.CreationTime:
                    return entry.Created;
                case SystemColumn.EntryId:
                    return entry.Id;
                case SystemColumn.Name:
                    return entry.Name;
                case SystemColumn.Flags:
                    return entry.Flags | (entry.EdocMimeType != null ? 0x10 : 0);
                case SystemColumn.ShortcutTargetId:
                    return entry.Type == EntryType.Shortcut ? (object)entry.ShortcutTargetId : null;
                case SystemColumn.NumChildren:
                    return store.GetChildren(entry.Id).Any(c => settings.EntryFilter != EntryTypeFilter.FoldersOnly || c.Type != EntryType.Document);
                case SystemColumn.EntryType:
                    return (int)entry.Type;
                case SystemColumn.ParentFullPath:
                    return store.GetPath(store.GetEntry(entry.ParentId));
                default:
                    return null;
            }
        }
    }
}
