// Stands in for the batch-processing designer's object model: Folder, a repository folder of a session's
// documents.
using System.Collections.Generic;
using Obnevio.QuickFields.ComponentModel;

namespace Obnevio.BatchProcessor.ComponentModel
{
    public partial class Folder
    {
        private readonly List<QFDocument> documents = new List<QFDocument>();

        public string Name { get; set; }

        public object Parent { get; set; }

        public int Count
        {
            get { return documents.Count; }
        }

        public IEnumerable<QFDocument> Documents
        {
            get { return documents; }
        }

        public void Add(QFDocument document)
        {
            documents.Add(document);
            document.Parent = this;
        }

        public void Remove(QFDocument document)
        {
            if (documents.Remove(document))
            {
                document.Parent = null;
            }
        }
    }
}
