// Stands in for the repository server behind the repository SDK: the on-disk store that the SDK stand-in (and any
// other stand-in over the same repository) reads and writes.
//
// Folder layout (root: RootFolder, else the appSetting "RepositoryStoreRoot", else <temp>/RepositoryStore):
//   <root>/<server>/server.json                       optional: {"DirectoryServer": address, "Realm": name} when the
//                                                     server signs users in through a directory server
//   <root>/<server>/<repository>/repository.json     users, fields, templates, tags, volumes, link types and every
//                                                     entry (folders, documents, shortcuts) with its field values,
//                                                     tags, pages, annotations, versions, locks and links
//   <root>/<server>/<repository>/parts/<pageId>.<Image|Text|Locations>   the parts of each page
//   <root>/<server>/<repository>/edocs/<entryId>      electronic files
//   <root>/<server>/<repository>/attachments/<entryId>_<itemId>          attachment annotations' files
// Entry 1 is the root folder. Changes are written back to repository.json by Commit().
using System;
using System.Collections.Generic;
using System.Configuration;
using System.IO;
using System.Linq;
using Newtonsoft.Json;

namespace Obnevio.RepositoryAccess.Store
{
    public class RepositoryStore
    {
        private static readonly Dictionary<string, RepositoryStore> Opened = new Dictionary<string, RepositoryStore>(StringComparer.OrdinalIgnoreCase);

        private DateTime loadedWriteTime;

        private RepositoryStore(string folder)
        {
            Folder = folder;
        }

        private static string rootFolder;

        /// <summary>The store's root: the value set here, else the appSetting, else a folder in the temp folder.</summary>
        public static string RootFolder
        {
            get
            {
                string root = rootFolder ?? ConfigurationManager.AppSettings["RepositoryStoreRoot"];
                return string.IsNullOrEmpty(root) ? Path.Combine(Path.GetTempPath(), "RepositoryStore") : root;
            }
            set
            {
                rootFolder = value;
            }
        }

        public string Folder { get; private set; }

        public RepositoryData Data { get; private set; }

        /// <summary>The object the callers lock while they read or change the data.</summary>
        public object SyncRoot { get; } = new object();

        private string DataFile => Path.Combine(Folder, "repository.json");

        public static IEnumerable<string> GetServers()
        {
            return Directory.Exists(RootFolder) ? Directory.GetDirectories(RootFolder).Select(Path.GetFileName) : Enumerable.Empty<string>();
        }

        public static IEnumerable<string> GetRepositories(string server)
        {
            string folder = Path.Combine(RootFolder, server);
            return Directory.Exists(folder)
                ? Directory.GetDirectories(folder).Where(d => File.Exists(Path.Combine(d, "repository.json"))).Select(Path.GetFileName)
                : Enumerable.Empty<string>();
        }

        /// <summary>The directory server a server signs users in through (null when none), from its server.json.</summary>
        public static ServerSettings GetServerSettings(string server)
        {
            string file = Path.Combine(RootFolder, server ?? string.Empty, "server.json");
            return File.Exists(file) ? JsonConvert.DeserializeObject<ServerSettings>(File.ReadAllText(file)) : null;
        }

        /// <summary>Creates an empty repository (its root folder and one volume) on a server; it is replaced when it exists.</summary>
        public static RepositoryStore Create(string server, string repository)
        {
            string folder = Path.Combine(RootFolder, server, repository);
            if (Directory.Exists(folder))
            {
                Directory.Delete(folder, true);
            }
            Directory.CreateDirectory(folder);
            var store = new RepositoryStore(folder)
            {
                Data = new RepositoryData { Name = repository, Serial = "SERIAL-" + repository.ToUpperInvariant(), NextId = 2 }
            };
            store.Data.Volumes.Add("DEFAULT");
            store.Data.Entries.Add(new EntryRecord { Id = 1, ParentId = 0, Name = string.Empty, Type = EntryType.Folder, Created = DateTime.Now, Flags = 0x100 });
            lock (Opened)
            {
                Opened[folder] = store;
            }
            store.Commit();
            return store;
        }

        /// <summary>Opens a repository; it is read again when its file changed since it was read.</summary>
        public static RepositoryStore Open(string server, string repository)
        {
            string folder = Path.Combine(RootFolder, server ?? string.Empty, repository ?? string.Empty);
            if (!File.Exists(Path.Combine(folder, "repository.json")))
            {
                throw new ObjectNotFoundException("Repository '" + repository + "' not found on server '" + server + "'.");
            }
            RepositoryStore store;
            lock (Opened)
            {
                if (!Opened.TryGetValue(folder, out store))
                {
                    store = new RepositoryStore(folder);
                    Opened[folder] = store;
                }
            }
            lock (store.SyncRoot)
            {
                if (store.Data == null || File.GetLastWriteTimeUtc(store.DataFile) != store.loadedWriteTime)
                {
                    store.Data = JsonConvert.DeserializeObject<RepositoryData>(File.ReadAllText(store.DataFile));
                    store.loadedWriteTime = File.GetLastWriteTimeUtc(store.DataFile);
                }
            }
            return store;
        }

        /// <summary>Writes the data back to disk.</summary>
        public void Commit()
        {
            lock (SyncRoot)
            {
                File.WriteAllText(DataFile, JsonConvert.SerializeObject(Data, Formatting.Indented));
                loadedWriteTime = File.GetLastWriteTimeUtc(DataFile);
            }
        }

        public int NextId()
        {
            lock (SyncRoot)
            {
                return Data.NextId++;
            }
        }

        public EntryRecord FindEntry(int id)
        {
            return Data.Entries.FirstOrDefault(e => e.Id == id);
        }

        public EntryRecord GetEntry(int id)
        {
            return FindEntry(id) ?? throw new ObjectNotFoundException("Entry " + id + " not found.");
        }

        public IEnumerable<EntryRecord> GetChildren(int parentId)
        {
            return Data.Entries.Where(e => e.ParentId == parentId && e.Id != parentId);
        }

        public EntryRecord FindChild(int parentId, string name)
        {
            return GetChildren(parentId).FirstOrDefault(e => string.Equals(e.Name, name, StringComparison.OrdinalIgnoreCase));
        }

        /// <summary>The entry at a path such as \A\B (the root is \); null when a part is missing.</summary>
        public EntryRecord FindPath(string path)
        {
            EntryRecord entry = FindEntry(1);
            foreach (string part in (path ?? string.Empty).Split(new[] { '\\' }, StringSplitOptions.RemoveEmptyEntries))
            {
                entry = FindChild(entry.Id, part.Trim());
                if (entry == null)
                {
                    return null;
                }
            }
            return entry;
        }

        public string GetPath(EntryRecord entry)
        {
            var names = new List<string>();
            while (entry != null && entry.Id != 1)
            {
                names.Insert(0, entry.Name);
                entry = FindEntry(entry.ParentId);
            }
            return "\\" + string.Join("\\", names);
        }

        /// <summary>Adds an entry under a parent, applying the name option when the name is taken.</summary>
        public EntryRecord AddEntry(int parentId, string name, EntryType type, EntryNameOption option)
        {
            lock (SyncRoot)
            {
                GetEntry(parentId);
                EntryRecord existing = FindChild(parentId, name);
                if (existing != null)
                {
                    if ((option & EntryNameOption.OverwriteExisting) != 0 && existing.Type == type)
                    {
                        RemoveEntry(existing.Id);
                    }
                    else if ((option & EntryNameOption.MakeNameUnique) != 0)
                    {
                        int n = 2;
                        while (FindChild(parentId, name + " (" + n + ")") != null)
                        {
                            n++;
                        }
                        name = name + " (" + n + ")";
                    }
                    else
                    {
                        throw new DuplicateObjectException("An entry named '" + name + "' already exists.");
                    }
                }
                var entry = new EntryRecord { Id = NextId(), ParentId = parentId, Name = name, Type = type, Created = DateTime.Now, Flags = type == EntryType.Folder ? 0x100 : 0 };
                Data.Entries.Add(entry);
                return entry;
            }
        }

        /// <summary>Removes an entry with its children and stored files.</summary>
        public void RemoveEntry(int id)
        {
            lock (SyncRoot)
            {
                foreach (var child in GetChildren(id).ToList())
                {
                    RemoveEntry(child.Id);
                }
                EntryRecord entry = FindEntry(id);
                if (entry == null)
                {
                    return;
                }
                foreach (var page in entry.Pages)
                {
                    DeletePageParts(page.PageId);
                }
                if (File.Exists(EdocPath(id)))
                {
                    File.Delete(EdocPath(id));
                }
                Data.Entries.Remove(entry);
            }
        }

        public string PagePartPath(int pageId, string part)
        {
            string folder = Path.Combine(Folder, "parts");
            Directory.CreateDirectory(folder);
            return Path.Combine(folder, pageId + "." + part);
        }

        public void DeletePageParts(int pageId)
        {
            foreach (string part in new[] { "Image", "Text", "Locations" })
            {
                if (File.Exists(PagePartPath(pageId, part)))
                {
                    File.Delete(PagePartPath(pageId, part));
                }
            }
        }

        public string EdocPath(int entryId)
        {
            string folder = Path.Combine(Folder, "edocs");
            Directory.CreateDirectory(folder);
            return Path.Combine(folder, entryId.ToString());
        }

        public string AttachmentPath(int entryId, int itemId)
        {
            string folder = Path.Combine(Folder, "attachments");
            Directory.CreateDirectory(folder);
            return Path.Combine(folder, entryId + "_" + itemId);
        }

        /// <summary>Checks a user's credentials; returns the user or null.</summary>
        public UserRecord CheckUser(string name, string password)
        {
            return Data.Users.FirstOrDefault(u => string.Equals(u.Name, name, StringComparison.OrdinalIgnoreCase) && u.Password == password);
        }

        public FieldRecord FindField(string name)
        {
            return Data.Fields.FirstOrDefault(f => string.Equals(f.Name, name, StringComparison.OrdinalIgnoreCase));
        }

        public TemplateRecord FindTemplate(string name)
        {
            return Data.Templates.FirstOrDefault(t => string.Equals(t.Name, name, StringComparison.OrdinalIgnoreCase));
        }

        public TagRecord FindTag(string name)
        {
            return Data.Tags.FirstOrDefault(t => string.Equals(t.Name, name, StringComparison.OrdinalIgnoreCase));
        }
    }
}
