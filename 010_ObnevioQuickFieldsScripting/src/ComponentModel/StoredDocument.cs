/*
 * Adapts a QFDocument as a stored, initialized document. All its behavior comes from DocumentBase,
 * and the class only passes the document to that constructor.
 */
using Obnevio.BatchProcessor;
using System.Windows.Forms;
using Obnevio.QuickFields.ComponentModel;
using Obnevio.BatchProcessor.ComponentModel;
using Obnevio.Project;

namespace Obnevio.QuickFields.Scripting.ComponentModel
{
    #region StoredDocument
    internal class StoredDocument : DocumentBase, IStoredDocument, IInitializedDocument
    {
        public StoredDocument(QFDocument document) : base(document) { }
    }
    #endregion
}
