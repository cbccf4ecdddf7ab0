/*
 * Builds the processing pipeline for a session. One processing block is created per configured
 * document class, plus a catch-all block for unidentified documents, and all of them are handed to
 * a session block that becomes the runtime's data flow. Each block's document-created,
 * page-processed and exception events are forwarded to the runtime's own events, so callers
 * subscribe only to the runtime. The pipeline is built once, in the constructor.
 */
using System;
using System.Collections.Generic;
using Obnevio.QuickFields.Runtime.Tasks;

namespace Obnevio.QuickFields.Runtime
{
    /// <summary>
    /// The SessionRuntime executes a Quick Fields process design created using the Quick Fields Designer.
    /// </summary>
    public class SessionRuntime : BaseProcessingRuntime
    {
        /// <summary>
        /// Initializes a new instance of the session runtime class.
        /// </summary>
        /// <param name="config">The session configuration, providing details about what should be processed, where output files are stored, etc.</param>
        /// <param name="contextID">The context id for this session.</param>
        public SessionRuntime(SessionRuntimeConfiguration config, string contextID)
        {
            CreateSessionBlock(config, contextID);
        }

        private void CreateSessionBlock(SessionRuntimeConfiguration sessionConfig, string contextID)
        {
            List<DocumentClassProcessingBlock> documentClassBlocks = new List<DocumentClassProcessingBlock>();
            // A null or empty class list is allowed; the session then gets only the
            // unidentified-document block.
            if (sessionConfig.DocumentClasses != null && sessionConfig.DocumentClasses.Count > 0)
            {
                foreach (DocumentClassRuntimeConfiguration docClass in sessionConfig.DocumentClasses)
                {
                    DocumentClassProcessingBlock documentClassBlock = DocumentClassProcessingBlock.CreateDocumentClassBlock(docClass);
                    // Handlers are attached to each class block directly, because the runtime
                    // forwards events block by block.
                    documentClassBlock.DocumentCreated += this.RaiseDocumentCreatedEvent;
                    documentClassBlock.PageProcessed += this.RaisePageProcessedEvent;
                    documentClassBlock.ExceptionOccurred += this.RaiseExceptionOccurredEvent;
                    documentClassBlocks.Add(documentClassBlock);
                }
            }

            // The unidentified block has an empty name, no identification or page processes, and
            // bypasses identification, so documents reach it without an identification step; its
            // output goes to the session's output directory.
            DocumentClassRuntimeConfiguration unidentifedDocumentConfiguration = new DocumentClassRuntimeConfiguration();
            unidentifedDocumentConfiguration.Name = String.Empty;
            unidentifedDocumentConfiguration.OutputDirectory = sessionConfig.OutputDirectory;
            unidentifedDocumentConfiguration.BypassIdentification = true;
            unidentifedDocumentConfiguration.IdentificationProcesses = String.Empty;
            unidentifedDocumentConfiguration.PageProcesses = String.Empty;
            // Without UnidentifiedSettings, the document name, folder, template and volume keep
            // whatever values the configuration object starts with.
            if(sessionConfig.UnidentifiedSettings != null)
            {
                unidentifedDocumentConfiguration.DocumentName = sessionConfig.UnidentifiedSettings.DocumentName;
                unidentifedDocumentConfiguration.Folder = sessionConfig.UnidentifiedSettings.Folder;
                unidentifedDocumentConfiguration.Template = sessionConfig.UnidentifiedSettings.Template;
                unidentifedDocumentConfiguration.Volume = sessionConfig.UnidentifiedSettings.Volume;
            }
            // The class blocks come from a factory, but this block is always the parallel variant.
            DocumentClassProcessingBlock unidentifiedDocumentProcessingBlock = new DocumentClassParallelProcessingBlock(unidentifedDocumentConfiguration);
            unidentifiedDocumentProcessingBlock.DocumentCreated += this.RaiseDocumentCreatedEvent;
            unidentifiedDocumentProcessingBlock.PageProcessed += this.RaisePageProcessedEvent;
            unidentifiedDocumentProcessingBlock.ExceptionOccurred += this.RaiseExceptionOccurredEvent;
            SessionProcessingBlock sessionProcessingBlock = new SessionProcessingBlock(sessionConfig, documentClassBlocks, unidentifiedDocumentProcessingBlock, contextID);
            sessionProcessingBlock.DocumentCreated += this.RaiseDocumentCreatedEvent;
            sessionProcessingBlock.PageProcessed += this.RaisePageProcessedEvent;
            sessionProcessingBlock.ExceptionOccurred += this.RaiseExceptionOccurredEvent;
            // Only the session block also forwards variable updates.
            sessionProcessingBlock.VariablesUpdated += this.RaiseVariablesUpdatedEvent;

            // Storing the session block in dataFlow makes it the pipeline this runtime holds.
            this.dataFlow = sessionProcessingBlock;
        }

    }
}
