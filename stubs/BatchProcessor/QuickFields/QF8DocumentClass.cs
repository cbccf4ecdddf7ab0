// Stands in for the designer's session model: QF8DocumentClass, the current generation of document class: its
// repository archive (RepositoryInfo), its template and fields, and its revision processes.
using System.Collections.Generic;
using Obnevio.BatchProcessor.ComponentModel;
using Obnevio.QuickFields.Processes.Revision;

namespace Obnevio.QuickFields.ComponentModel
{
    public partial class QF8DocumentClass : QFDocumentClass, ISupportRevisionProcessing
    {
        public QF8DocumentClass(string name)
            : base(name)
        {
            Volume = new VolumeProperties();
        }

        /// <summary>
        /// The archive of the repository's templates, fields, tags and stamps the class was designed with.
        /// </summary>
        public new RepositoryInfo Repository { get; set; } = new RepositoryInfo();

        /// <summary>
        /// The template, additional fields and field values of the class.
        /// </summary>
        public new QFFields Fields
        {
            get { return DocumentProperties.Fields; }
        }

        public TemplateProperties Template
        {
            get { return Fields.Template; }
        }

        public List<RevisionProcess> RevisionProcesses { get; } = new List<RevisionProcess>();
    }
}
