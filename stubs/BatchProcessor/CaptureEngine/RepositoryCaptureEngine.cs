// Stands in for the repository capture engine: the folder capture engine registered under that
// engine's class ID, with the repository connection properties the client reads. Instead of the files
// of a folder it takes the documents of the repository folder SEARCHFOLDER (INCLUDESUBFOLDERS) of the
// repository SERVER/DATABASE from the repository stand-in's store (stubs/RepositoryAccess/Store),
// delivers their pages and has the client post-process each one through its callbacks (Info 100
// start, 104 reset tokens, 103 a token, 101 the entry, 102 end). Its search, filters and limits are
// not applied.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices;
using Obnevio.RepositoryAccess.Store;
using RepositoryEntryType = Obnevio.RepositoryAccess.EntryType;

namespace Obnevio.BatchProcessor.CaptureEngine
{
    [ComVisible(true)]
    [ClassInterface(ClassInterfaceType.None)]
    [Guid("2EDEFE4D-9E16-41AF-8385-B313BB234B32")]
    public class RepositoryCaptureEngine : FolderCaptureEngine
    {
        private int pageNumber;

        public RepositoryCaptureEngine()
        {
            this["SERVER"] = string.Empty;
            this["DATABASE"] = string.Empty;
            this["USERNAME"] = string.Empty;
            this["PASSWORD"] = string.Empty;
            this["USESSL"] = false;
            this["USECLOUD"] = false;
            this["USELFDS"] = false;
            this["SAMLTOKEN"] = null;
            this["SESSIONKEY"] = string.Empty;
            this["SEARCHFOLDER"] = string.Empty;
        }

        private RepositoryStore Store
        {
            get { return RepositoryStore.Open(this["SERVER"] as string, this["DATABASE"] as string); }
        }

        /// <summary>
        /// The IDs of the documents in the search folder (and its subfolders), by name.
        /// </summary>
        protected override IEnumerable<string> FindFiles()
        {
            RepositoryStore store = Store;
            lock (store.SyncRoot)
            {
                EntryRecord folder = store.FindPath(this["SEARCHFOLDER"] as string);
                if (folder == null)
                {
                    throw new DirectoryNotFoundException("The repository folder to capture from does not exist: " + this["SEARCHFOLDER"]);
                }
                return Documents(store, folder.Id).Select(d => d.Id.ToString(CultureInfo.InvariantCulture)).ToList();
            }
        }

        private List<EntryRecord> Documents(RepositoryStore store, int folderId)
        {
            var documents = new List<EntryRecord>();
            foreach (EntryRecord child in store.GetChildren(folderId).OrderBy(c => c.Name, StringComparer.OrdinalIgnoreCase))
            {
                if (child.Type == RepositoryEntryType.Document)
                {
                    documents.Add(child);
                }
                else if (child.Type == RepositoryEntryType.Folder && Convert.ToBoolean(this["INCLUDESUBFOLDERS"], CultureInfo.InvariantCulture))
                {
                    documents.AddRange(Documents(store, child.Id));
                }
            }
            return documents;
        }

        /// <summary>
        /// Delivers the document's page images, then has it post-processed with its name, folder,
        /// path and template as tokens; the entry's type is 1 for a document, 2 for an electronic one.
        /// </summary>
        protected override void Take(string entryId, int number)
        {
            // A run's pages are numbered from 1, as the folder engine numbers them.
            if (number == 1)
            {
                pageNumber = 0;
            }
            RepositoryStore store = Store;
            EntryRecord entry;
            string path, folder;
            string[] images;
            lock (store.SyncRoot)
            {
                entry = store.GetEntry(int.Parse(entryId, CultureInfo.InvariantCulture));
                path = store.GetPath(entry);
                folder = store.GetPath(store.FindEntry(entry.ParentId));
                images = entry.Pages.Select(p => store.PagePartPath(p.PageId, "Image")).Where(File.Exists).ToArray();
            }
            Directory.CreateDirectory(OutputDirectory);
            foreach (string image in images)
            {
                string copy = Path.Combine(OutputDirectory, (++pageNumber).ToString("D4", CultureInfo.InvariantCulture) + "_" + Path.GetFileName(image));
                File.Copy(image, copy, true);
                var page = new BPPage(pageNumber, copy);
                Raise(s => s.PageCreated(page));
            }
            RaiseInfo(string.Empty, 100);
            RaiseInfo(string.Empty, 104);
            RaiseInfo("Name:" + entry.Name, 103);
            RaiseInfo("Path:" + folder, 103);
            RaiseInfo("Source Path:" + path, 103);
            RaiseInfo("TemplateName:" + entry.TemplateName, 103);
            RaiseInfo((string.IsNullOrEmpty(entry.EdocMimeType) ? 1 : 2) + ":" + entry.Id + ":" + entry.Id, 101);
            RaiseInfo(string.Empty, 102);
        }
    }
}
