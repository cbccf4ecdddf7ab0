// Stands in for the batch-processing engine's object model: the fields and tags a document class gives its
// documents.
using Obnevio.QuickFields.ComponentModel;

namespace Obnevio.BatchProcessor.ComponentModel
{
    public partial class DocumentProperties
    {
        public QFFields Fields { get; } = new QFFields();

        public Tags Tags { get; } = new Tags();
    }
}
