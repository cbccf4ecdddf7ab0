/*
 * Updates a list of document classes, queuing one shared updater for each class and processing
 * them all in a single RunUpdates call. It records whether the run was cancelled, in the same way
 * as the single-class add-in. For action requests, it reports every class in the list first, then
 * the documents of each class in turn, all taken from one session.
 */
using System.Collections.Generic;
using Obnevio.BatchProcessor;
using Obnevio.BatchProcessor.ComponentModel;
using Obnevio.QuickFields.ComponentModel;
using Obnevio.QuickFields.MetadataUpdater.Updaters;

namespace Obnevio.QuickFields.MetadataUpdater.Items
{
    /// <summary>
    /// An add-in that updates multiple QuickFields 8.0 document classes.
    /// </summary>
    public class QF8DocumentClassesUpdaterAddIn : UpdateAddInBase<List<QFDocumentClass>>
    {
        #region UpdateAddInBase overrides

        protected override void OnExecute(UpdateContext context)
        {
            // A single updater instance is shared by all the queued classes rather than created
            // per class.
            QF8DocumentClassUpdater updater = new QF8DocumentClassUpdater();

            foreach(var item in this.Item)
            {
                context.QueueUpdate(item, updater, UpdatePass.Pass1);
            }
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
            foreach (var documentClass in Item)
                actionDestinationItems.Add(documentClass);

            // The session is found from the first class only and then searched for every class's
            // documents. The list must not be empty, because Item[0] throws on an empty List.
            var session = BPManager.Instance.FindSession(Item[0]);
            if (session != null)
            {
                foreach (var documentClass in Item)
                {
                    foreach(var document in session.DocumentManager.FindDocumentsByDocumentClass(documentClass))
                    {
                        actionDestinationItems.Add(document);
                    }
                }
            }
        }

        #endregion
    }
}
