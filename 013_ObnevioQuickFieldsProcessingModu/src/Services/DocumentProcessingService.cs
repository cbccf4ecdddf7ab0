using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using System.Threading.Tasks.Dataflow;
using Microsoft.Practices.Prism.PubSubEvents;
using Obnevio.QuickFields.Configuration;
using Obnevio.QuickFields.Events;
using Obnevio.QuickFields.ExceptionHandling;
using Obnevio.QuickFields.Interfaces;
using Obnevio.QuickFields.Models;
using Obnevio.QuickFields.ProcessingModule.Extensions;
using Obnevio.QuickFields.Runtime;

namespace Obnevio.QuickFields.ProcessingModule.Services
{
    /// <summary>
    /// Runs the post-processes of the documents the processing service hands over (those whose
    /// class has processes to run after capture): one document after the other, through the
    /// runtime's document-class runtime with identification and page processes left out, so only
    /// the class's document processes run. The processed document keeps its ID and review state and
    /// is then handed on as a created document, as the processing service does. A class that runs
    /// them at store has them run by the storage service through RunPostProcesses.
    /// </summary>
    public class DocumentProcessingService : IDocumentProcessingService
    {
        private readonly IEventAggregator eventAggregator;
        private readonly IBatchService batchManager;
        private readonly ActionBlock<KeyValuePair<DocumentClassConfiguration, Document>> queue;

        public DocumentProcessingService(IEventAggregator eventAggregator, IBatchService batchManager)
        {
            this.eventAggregator = eventAggregator;
            this.batchManager = batchManager;
            queue = new ActionBlock<KeyValuePair<DocumentClassConfiguration, Document>>(item => Process(item.Key, item.Value));
        }

        public void AddToPostProcessingQueue(DocumentClassConfiguration documentClassConfiguration, Document document)
        {
            queue.Post(new KeyValuePair<DocumentClassConfiguration, Document>(documentClassConfiguration, document));
        }

        private void Process(DocumentClassConfiguration config, Document document)
        {
            try
            {
                eventAggregator.GetEvent<DocumentCreatedEvent>().Publish(new DocumentCreatedEventArgs(RunPostProcesses(config, document), false));
            }
            catch (Exception e)
            {
                e.HandleProcessingException();
            }
        }

        /// <summary>
        /// The document after its class's document processes; it keeps its ID and review state.
        /// </summary>
        public Document RunPostProcesses(DocumentClassConfiguration config, Document document)
        {
            var runtimeConfig = (DocumentClassRuntimeConfiguration)config.Convert(batchManager.OutputDirectory, isSingleDocumentProcessing: true);
            runtimeConfig.IsPostProcessing = true;
            runtimeConfig.BypassIdentification = true;
            runtimeConfig.IdentificationProcesses = string.Empty;
            runtimeConfig.PageProcesses = string.Empty;
            runtimeConfig.HasEndPageIdentification = false;

            var runtime = new DocumentClassRuntime(runtimeConfig);
            Exception failure = null;
            runtime.ExceptionOccurred += (sender, e) => failure = e;
            RuntimeDocument processed = null;
            var end = new ActionBlock<RuntimeDocument>(d => processed = d);
            runtime.End.LinkTo(end, new DataflowLinkOptions { PropagateCompletion = true });
            // As a reprocess sends it: the document item, then its pages.
            RuntimeDocument runtimeDocument = document.Convert();
            runtime.Start.Post(runtimeDocument);
            foreach (RuntimePage page in runtimeDocument.Pages)
            {
                runtime.Start.Post(page);
            }
            runtime.Complete();
            end.Completion.Wait();
            if (failure != null)
            {
                throw failure;
            }

            Document result = processed.Convert(document.BatchID, config.UseFirstTokenForFields, config);
            result.ID = document.ID;
            result.Status = document.Status;
            return result;
        }
    }
}
