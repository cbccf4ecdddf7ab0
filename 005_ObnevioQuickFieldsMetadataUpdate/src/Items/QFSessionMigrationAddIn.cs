/*
 * Migrates a whole session, but only when execution was triggered after deserialization. All
 * updates go into one queue in a fixed order: the connection profiles of classes that support
 * connections, then each class of the specific class type, then the session's unidentified
 * settings, and last the current engine if its runtime type name matches. A single RunUpdates call
 * then processes the queue. Action requests look up a class by key and report it together with its
 * documents.
 */
using Obnevio.BatchProcessor;
using Obnevio.BatchProcessor.ComponentModel;
using Obnevio.QuickFields.MetadataUpdater.Updaters;
using Obnevio.QuickFields.MetadataUpdater.Updaters.LFSO90;
using System;
using Obnevio.QuickFields.ComponentModel;

namespace Obnevio.QuickFields.MetadataUpdater.Items
{
    /// <summary>
    /// An add-in that migrates an BPManager session
    /// </summary>
    public class QFSessionMigrationAddIn : UpdateAddInBase<QFSession>
    {
        #region UpdateAddInBase overrides

        protected override void OnExecute(UpdateContext context)
        {
            // Once the migration starts it cannot be cancelled through the context.
            context.CanBeCancelled = false;

            ConnectionProfileMigration connectionProfileUpdater = new ConnectionProfileMigration();

            WriteLogMessage(Resources.MigratingSession, this.Item.Name);

            #region Update document classes

            // Two separate loops queue every connection profile before any class update. A class
            // that both supports connections and has the specific type gets both updates.
            foreach (DocumentClass documentClass in this.Item.ClassManager)
            {
                if (documentClass is ISupportConnections connectionProfileSupport)
                {
                    context.QueueUpdate(connectionProfileSupport.ConnectionProfile, connectionProfileUpdater, UpdatePass.IterativeUpdate);
                }
            }

            foreach (DocumentClass documentClass in this.Item.ClassManager)
            {
                if (documentClass is QF8DocumentClass qf8)
                {
                    var qf8DocumentClassUpdater = new QF8DocumentClassUpdater();
                    context.QueueUpdate(qf8, qf8DocumentClassUpdater, UpdatePass.IterativeUpdate);
                }
            }
            #endregion

            #region Update Quick Fields document unidentified settings
            // Queued after all class updates, so the settings are processed after the classes.
            context.QueueUpdate(this.Item, new UnidentifiedSettingsUpdater(), UpdatePass.IterativeUpdate);
            #endregion

            #region Update Capture Engine - they should be last in the queue
            if (Item.EngineManager != null)
            {
                EngineProxy engine = this.Item.EngineManager.CurrentEngine;
                // The null-conditional makes type null when there is no engine. The next check
                // tests engine before type.Name is read, so that null is never dereferenced.
                Type type = engine?.GetType();

                // The engine is matched by its runtime type name string rather than by a type
                // test. Any other engine, or none, gets no engine update.
                if (engine != null && type.Name == "CaptureEngineProxy")
                {
                    var engineUpdater = new LFCEUpdater();
                    context.QueueUpdate(engine, engineUpdater, UpdatePass.IterativeUpdate);
                }
            }
            #endregion

            context.RunUpdates();
        }

        protected override bool ShouldExecute(UpdateContext context)
        {
            // Any other execution source skips the migration entirely.
            return this.ExecutionContext.HasExecutionSource(AddInExecutionSource.PostDeserialize);
        }

        protected override void OnAfterExecute(UpdateContext context)
        {
            if (this.IsLogging)
            {
                // The log file path is reported only when logging is active.
                WriteLogMessage(Resources.LogFileLocatedAt, this.Logger.Filename);
            }
            base.OnAfterExecute(context);
        }

        protected override void HandleActionItemsRequested(object sender, UpdateContext.GetActionItemArgs e)
        {
            var actionDestinationItems = e.Value;
            // The class comes from the session's class manager by the event's key. Its documents
            // are searched in this same session, so no session lookup is needed.
            DocumentClass documentClass = this.Item.ClassManager[e.ItemKey];
            actionDestinationItems.Add(documentClass);
            foreach (var document in this.Item.DocumentManager.FindDocumentsByDocumentClass(documentClass))
            {
                actionDestinationItems.Add(document);
            }
        }

        #endregion
    }
}
