// Stands in for the batch-processing designer's object model: Repository, the documents of a session that go to
// one repository, by folder.
using System;
using System.Collections.Generic;

namespace Obnevio.BatchProcessor.ComponentModel
{
    public partial class Repository
    {
        private readonly List<Folder> folders = new List<Folder>();

        public string Name { get; set; }

        public int Count
        {
            get { return folders.Count; }
        }

        public IEnumerable<Folder> Folders
        {
            get { return folders; }
        }

        public Folder GetFolder(string name)
        {
            return folders.Find(f => string.Equals(f.Name, name, StringComparison.OrdinalIgnoreCase));
        }

        public void Add(Folder folder)
        {
            folders.Add(folder);
            folder.Parent = this;
        }

        public void Remove(Folder folder)
        {
            if (folders.Remove(folder))
            {
                folder.Parent = null;
            }
        }
    }
}
