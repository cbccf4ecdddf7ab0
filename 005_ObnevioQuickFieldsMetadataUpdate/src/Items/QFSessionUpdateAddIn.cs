/*
 * Updates a session by queuing class updates, then the session's unidentified settings, then the
 * matching engine last, and processing them in one run. Before running, it subscribes to the
 * context's log events. Each logged message is counted, and any message type other than Message,
 * Trace or Update marks the session modified and sets "IsModified" in the execution context.
 * Action requests report only the documents of the keyed class.
 */
using Obnevio.BatchProcessor;
using Obnevio.BatchProcessor.ComponentModel;
using Obnevio.QuickFields.ComponentModel;
using Obnevio.QuickFields.MetadataUpdater.Updaters;
using Obnevio.QuickFields.MetadataUpdater.Updaters.LFSO90;

namespace Obnevio.QuickFields.MetadataUpdater.Items
{
    /// <summary>
    /// An add-in that updates an BPManager session
    /// </summary>
    public class QFSessionUpdateAddIn : UpdateAddInBase<QFSession>
    {
        #region UpdateAddInBase overrides

        protected override void OnExecute(UpdateContext context)
        {
            WriteLogMessage(Resources.UpdatingSession, Item.Name);
            // Subscribing before RunUpdates lets messages raised during the run reach the handler.
            context.LogEvent += HandleEventLogged;

            #region Update QF document classes
            foreach (DocumentClass documentClass in this.Item.ClassManager)
            {
                if (documentClass is QF8DocumentClass qf8)
                {
                    var qf8DocumentClassUpdater = new QF8DocumentClassUpdater();
                    context.QueueUpdate(qf8, qf8DocumentClassUpdater, UpdatePass.IterativeUpdate);
                }
            }
            #endregion

            #region Update Quick Fields settings
            context.QueueUpdate(this.Item, new UnidentifiedSettingsUpdater(), UpdatePass.IterativeUpdate);
            #endregion

            #region Update Capture Engine - they should be updated last
            if (this.Item.EngineManager != null)
            {
                EngineProxy engine = this.Item.EngineManager.CurrentEngine;

                if (engine != null && engine.GetType().Name == "CaptureEngineProxy")
                {
                    var engineUpdater = new LFCEUpdater();
                    context.QueueUpdate(engine, engineUpdater, UpdatePass.IterativeUpdate);
                }
            }
            #endregion

            context.RunUpdates();
        }
        internal void HandleEventLogged(object sender, UpdateContext.LogMessageArgs e)
        {
            // Every message type is counted, including the ones that do not mark the session
            // modified.
            LogMessageCount(e.MessageType);
            if (e.MessageType != UpdateMessageType.Message &&
                e.MessageType != UpdateMessageType.Trace &&
                e.MessageType != UpdateMessageType.Update)
            {
                // Any other type flags the session as changed; Message, Trace and Update never do.
                Item.MarkModified(Item);
                ExecutionContext.Properties["IsModified"] = true;
            }
        }
        protected override void HandleActionItemsRequested(object sender, UpdateContext.GetActionItemArgs e)
        {
            var actionDestinationItems = e.Value;
            DocumentClass documentClass = this.Item.ClassManager[e.ItemKey];
            // Unlike the migration add-in, the class itself is not added here, only its documents.
            foreach (var document in this.Item.DocumentManager.FindDocumentsByDocumentClass(documentClass))
            {
                actionDestinationItems.Add(document);
            }
        }

        #endregion
    }
}
