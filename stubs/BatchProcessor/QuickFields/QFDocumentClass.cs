// Stands in for the capture program's document model (Obnevio.QuickFields.ComponentModel): a document class: its fields, tag
// definitions, default volume and repository connection; it takes documents over from other classes.
using System.Collections.Generic;
using Obnevio.BatchProcessor.ComponentModel;

namespace Obnevio.QuickFields.ComponentModel
{
    public partial class QFDocumentClass : ISupportConnections
    {
        private readonly List<FieldProperties> fields = new List<FieldProperties>();
        private readonly List<TagProperties> tagDefinitions = new List<TagProperties>();

        public QFDocumentClass(string name)
        {
            Name = name;
            Repository = new RepositoryConnection(string.Empty, string.Empty);
        }

        public List<FieldProperties> Fields
        {
            get { return fields; }
        }

        public List<TagProperties> TagDefinitions
        {
            get { return tagDefinitions; }
        }

        /// <summary>
        /// The volume new documents of the class get; null for none.
        /// </summary>
        public VolumeProperties Volume { get; set; }

        public RepositoryConnection Repository { get; set; }

        /// <summary>
        /// A new, identified document of this class that takes over the document's name, bookmark and pages, with the
        /// given tokens.
        /// </summary>
        public QFDocument AssignDocument(QFDocument document, TokenDictionary tokens)
        {
            QFDocument assigned = new QFDocument(this);
            assigned.Name = document.Name;
            assigned.IsBookmarked = document.IsBookmarked;
            assigned.IsIdentified = true;
            for (int i = 0; i < document.Count; i++)
                assigned.Add(document[i]);
            assigned.Tokens.SetTokens(tokens);
            assigned.MarkModified();
            return assigned;
        }
    }
}
