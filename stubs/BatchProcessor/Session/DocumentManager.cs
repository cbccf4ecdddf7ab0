// Stands in for the batch-processing designer's object model: DocumentManager, a session's documents by
// repository and folder.
using System;
using System.Collections.Generic;
using Obnevio.QuickFields.ComponentModel;

namespace Obnevio.BatchProcessor.ComponentModel
{
    public partial class DocumentManager
    {
        private readonly List<Repository> repositories = new List<Repository>();

        public int Count
        {
            get { return repositories.Count; }
        }

        public IEnumerable<Repository> Repositories
        {
            get { return repositories; }
        }

        public void Add(Repository repository)
        {
            repositories.Add(repository);
        }

        public Repository GetRepository(string name)
        {
            return repositories.Find(r => string.Equals(r.Name, name, StringComparison.OrdinalIgnoreCase));
        }

        public IEnumerable<QFDocument> FindDocumentsByDocumentClass(DocumentClass documentClass)
        {
            List<QFDocument> found = new List<QFDocument>();
            foreach (QFDocument document in GetDocuments())
            {
                if (document.DocumentClass == documentClass)
                {
                    found.Add(document);
                }
            }
            return found;
        }

        public List<QFDocument> GetDocuments()
        {
            List<QFDocument> documents = new List<QFDocument>();
            foreach (Repository repository in repositories)
            {
                foreach (Folder folder in repository.Folders)
                {
                    documents.AddRange(folder.Documents);
                }
            }
            return documents;
        }
    }
}
