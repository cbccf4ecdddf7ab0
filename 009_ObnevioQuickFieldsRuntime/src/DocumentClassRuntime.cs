using System.Threading.Tasks.Dataflow;
using Obnevio.QuickFields.Runtime.Tasks;

namespace Obnevio.QuickFields.Runtime
{
    /// <summary>
    /// Runs one document class without a session: pages are identified, processed and split into documents by the
    /// class itself; on the post-processing queue's run (IsPostProcessing) the class's document processes run on each.
    /// </summary>
    public class DocumentClassRuntime : BaseProcessingRuntime
    {
        private readonly DocumentClassProcessingBlock documentClassBlock;

        /// <summary>
        /// Initializes a runtime with no document class: documents pass through unclassified and unprocessed.
        /// </summary>
        /// <param name="outputDirectory">The folder the output files are written to.</param>
        public DocumentClassRuntime(string outputDirectory)
            : this(new DocumentClassRuntimeConfiguration
            {
                Name = string.Empty,
                OutputDirectory = outputDirectory,
                BypassIdentification = true,
                IdentificationProcesses = string.Empty,
                PageProcesses = string.Empty
            })
        {
        }

        /// <summary>
        /// Initializes a runtime for the given document class.
        /// </summary>
        public DocumentClassRuntime(DocumentClassRuntimeConfiguration config)
        {
            this.documentClassBlock = DocumentClassProcessingBlock.CreateDocumentClassBlock(config);
            this.documentClassBlock.DocumentCreated += this.RaiseDocumentCreatedEvent;
            this.documentClassBlock.PageProcessed += this.RaisePageProcessedEvent;
            this.documentClassBlock.ExceptionOccurred += this.RaiseExceptionOccurredEvent;

            // The document processes run only on the post-processing queue's run; a capture or a reprocess leaves
            // them to that queue.
            if (string.IsNullOrWhiteSpace(config.DocumentProcessses) || !config.IsPostProcessing)
            {
                this.dataFlow = this.documentClassBlock;
                return;
            }

            // The document processes run on each document the class block completes.
            ProcessingBlock documentProcessingBlock = new ProcessingBlock(new ProcessingRuntimeConfiguration
            {
                Name = config.Name,
                OutputDirectory = config.OutputDirectory,
                Processes = config.DocumentProcessses,
                CanBeParallelized = config.CanBeParallelized
            });
            documentProcessingBlock.ExceptionOccurred += this.RaiseExceptionOccurredEvent;
            this.documentClassBlock.LinkTo(documentProcessingBlock, new DataflowLinkOptions { PropagateCompletion = true });
            this.dataFlow = DataflowBlock.Encapsulate<RuntimeItem, RuntimeDocument>(this.documentClassBlock, documentProcessingBlock);
        }

        /// <summary>
        /// Runs the page processes of the class on one page and returns when they are done; the page gets the
        /// extracted tokens and files in place.
        /// </summary>
        public void ProcessPageSynchronously(RuntimePage page)
        {
            this.documentClassBlock.RunPageProcesses(page);
        }
    }
}
