/*
 * Updates one document class by queuing a single updater on the update context and running it
 * straight away. It then stores the context's cancellation state in the execution context's
 * properties under "Cancelled". When the context asks which items an action affects, it reports
 * the class first and then every document in its session that uses that class.
 */
using Obnevio.BatchProcessor;
using Obnevio.BatchProcessor.ComponentModel;
using Obnevio.QuickFields.ComponentModel;
using Obnevio.QuickFields.MetadataUpdater.Updaters;

namespace Obnevio.QuickFields.MetadataUpdater.Items
{
    /// <summary>
    /// An add-in that updates a QuickFields 8.0 document class into its latest format.
    /// </summary>
    public class QF8DocumentClassUpdaterAddIn : UpdateAddInBase<QF8DocumentClass>
    {
        #region UpdateAddInBase overrides

        protected override void OnExecute(UpdateContext context)
        {
            QF8DocumentClassUpdater updater = new QF8DocumentClassUpdater();
            // The updater only takes effect once RunUpdates processes the queue, so queuing must
            // come first.
            context.QueueUpdate(this.Item, updater, UpdatePass.Pass1);
            context.RunUpdates();
        }

        protected override void OnAfterExecute(UpdateContext context)
        {
            this.ExecutionContext.Properties["Cancelled"] = context.IsCancelled;
            base.OnAfterExecute(context);
        }

        protected override void HandleActionItemsRequested(object sender, UpdateContext.GetActionItemArgs e)
        {
            var actionDestinationItems = e.Value;
            actionDestinationItems.Add(Item);

            // If no session is found for the class, the action covers only the class itself.
            var session = BPManager.Instance.FindSession(Item);
            if (session != null)
            {
                foreach(var document in session.DocumentManager.FindDocumentsByDocumentClass(Item))
                {
                    actionDestinationItems.Add(document);
                }
            }
        }

        #endregion
    }
}
