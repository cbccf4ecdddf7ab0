// Stands in for the designer's session model: what the updater add-ins use of a document class: its place in
// the session (a DocumentClass), the connection profile it connects with, and the fields and tags its documents get.
using Obnevio.BatchProcessor;
using Obnevio.BatchProcessor.ComponentModel;

namespace Obnevio.QuickFields.ComponentModel
{
    public partial class QFDocumentClass : DocumentClass
    {
        public ConnectionProfile Profile { get; set; } = new ConnectionProfile();

        public DocumentProperties DocumentProperties { get; } = new DocumentProperties();

        public ConnectionProfile ConnectionProfile
        {
            get { return Profile; }
        }

        public ConnectionInfo ConnectionInfo
        {
            get { return new ConnectionInfo(Profile); }
        }

        public ConnectionFactory ConnectionFactory { get; } = new ConnectionFactory();
    }
}
