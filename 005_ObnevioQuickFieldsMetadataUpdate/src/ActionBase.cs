using Obnevio.BatchProcessor;
using Obnevio.QuickFields.ComponentModel;

namespace Obnevio.QuickFields.MetadataUpdater
{
    /// <summary>
    /// Serves as a base class for actions to run on <see cref="QFDocumentClass"/> and <see cref="QFDocument"/>.
    /// </summary>
    public abstract class ActionBase : UpdaterBase
    {
        /// <summary>
        /// Runs the specific action on the <paramref name="documentClass"/>.
        /// </summary>
        /// <param name="documentClass">The <see cref="QFDocumentClass"/> to run the action on.</param>
        protected abstract void RunActionOnDocumentClass(QFDocumentClass documentClass);

        /// <summary>
        /// Runs the specific action on the <paramref name="document"/>.
        /// </summary>
        /// <param name="document">The <see cref="QFDocument"/> to run the action on.</param>
        protected abstract void RunActionOnDocument(QFDocument document);

        /// <summary>
        /// When overridden in a base class runs the update on a <see cref="QuickFields.UpdateContext.ItemToUpdate"/>.
        /// </summary>
        protected override void OnRunUpdate()
        {

            // The item is tested against both types independently, so an item that is both would
            // get both actions; one that is neither gets none and no error.
            QFDocumentClass documentClass = Context.ItemToUpdate as QFDocumentClass;
            if (documentClass != null)
            {
                RunActionOnDocumentClass(documentClass);
            }

            QFDocument document = Context.ItemToUpdate as QFDocument;
            if (document != null)
            {
                RunActionOnDocument(document);
            }
        }
        /// <summary>
        /// Mark a Session Modified
        /// </summary>
        /// <param name="sessionItem">An item in a session</param>
        protected virtual void MarkSessionModified(ISessionItem sessionItem)
        {
            // A null session means the item belongs to no open session and nothing is marked.
            var session = BPManager.Instance.FindSession(sessionItem);
            if (session != null)
            {
                session.MarkModified(session);
            }

        }
    }
}
