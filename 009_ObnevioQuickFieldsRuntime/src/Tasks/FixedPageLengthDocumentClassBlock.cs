/*
 * Groups incoming pages into documents of a fixed page count through a three-stage dataflow chain.
 * The identification stage numbers pages in arrival order, wrapping at MaximumPages. The
 * page-processing stage runs page processes in parallel and starts a new document context on each
 * page 1. The completion stage collects pages and emits a document into the output buffer whenever
 * a page numbered MaximumPages or higher arrives, while holding or emitting incoming documents
 * between runs of pages. Completion passes from stage to stage through continuations, and the last
 * one flushes leftovers before closing the output.
 */
using System;
using System.Threading.Tasks.Dataflow;
using Obnevio.QuickFields.Runtime.Utilities;

namespace Obnevio.QuickFields.Runtime.Tasks
{
    using DataFlowBlock = System.Threading.Tasks.Dataflow.DataflowBlock;

    class FixedPageLengthDocumentClassBlock : DocumentClassProcessingBlock
    {
        /// <summary>
        /// -1 is the dataflow value for unbounded parallelism; it is applied only to the
        /// page-processing stage.
        /// </summary>
        private readonly int maxConcurrentPages;

        public FixedPageLengthDocumentClassBlock(DocumentClassRuntimeConfiguration config) : base(config)
        {
            maxConcurrentPages = -1;
            // Only the identification and page-process configurations that the base constructor
            // found to hold a non-empty process are registered, under names built from the class
            // name.
            LoadConfigurations(config.IdentificationProcesses, config.PageProcesses);
            InitializeBlocks();
        }

        /// <summary>
        /// Initializes dataflow blocks to be the following pattern:
        /// Identification -> PostProcessing -> Output
        /// </summary>
        public override void InitializeBlocks()
        {
            // Shared by the identification closure and the final continuation. It is changed from
            // one thread at a time because the identification block uses the default single degree
            // of parallelism, and the continuation runs only after every stage has finished.
            int currentPageCount = 0;
            // Unbounded buffer for finished documents; it becomes the block's end, so downstream
            // consumers read documents from it.
            BufferBlock<RuntimeDocument> source = new BufferBlock<RuntimeDocument>();

            IdentificationTask = new TransformBlock<RuntimeItem, RuntimeItem>(
                item =>
                {
                    using (RuntimeTrace.Create("IDBlock", item != null ? item.ID : string.Empty))
                    {
                        try
                        {
                            RuntimePage page;
                            if (item is RuntimePage)
                            {
                                page = (RuntimePage)item;
                                if (ShouldRunIdentification)
                                {
                                    page.IsIdentified = RunIdentificationProcesses(page);
                                    // A page that fails identification, unless that result is
                                    // ignored, resets the count and leaves without a new number,
                                    // so the next identified page becomes page 1.
                                    if (!IgnoreIdentificationResult && !page.IsIdentified)
                                    {
                                        //we should restart our numbering on identification pages
                                        //the next page should be page 1.
                                        currentPageCount = 0;
                                        return page;
                                    }
                                }

                                currentPageCount++;
                                if (IgnoreIdentificationResult)
                                {
                                    // When identification results are ignored, numbers keep rising
                                    // past MaximumPages, for example 1 to 5 for five pages, until
                                    // an item that is neither a page nor a document with pages
                                    // resets the count.
                                    page.PageNumber = currentPageCount;

                                }
                                else
                                {
                                    // Wraps the running count into the range 1 to MaximumPages:
                                    // with MaximumPages 3, counts 1 to 6 give 1,2,3,1,2,3.
                                    // MaximumPages is above zero when the block is built by
                                    // CreateDocumentClassBlock.
                                    page.PageNumber = currentPageCount % MaximumPages == 0 ? MaximumPages : currentPageCount % MaximumPages;
                                }
                                return page;
                            }
                            else if (item is RuntimeDocument && ((RuntimeDocument)item).Pages.Count > 0)
                            {
                                //On fixed page length processing blocks a document should not be passed to
                                //this block, Save the electronic document for later and copy its
                                //internal tokens onto its first page.
                                var document = (RuntimeDocument)item;
                                page = document.Pages[0];

                                foreach (var token in document.GetInternalTokens())
                                {
                                  page.SetToken(token, false);
                                }
                                // The document is passed on and held in queuedDocument by the
                                // completion block, in order with the pages before and after it.
                                return document;
                            }
                            else
                            {
                                //reset the page count.
                                currentPageCount = 0;
                            }
                        }
                        catch (System.Exception ex)
                        {
                            RaiseExceptionOccurredEvent(ex);
                        }

                        // Other items, and any item whose handling threw, pass through unchanged
                        // so the completion stage still sees them in order.
                        return item;
                    }
                }
            );

            // Runs with unbounded parallelism, but TransformBlock keeps output in input order by
            // default, so the completion stage still receives pages in their numbered sequence.
            PageProcessingTask = new TransformBlock<RuntimeItem, RuntimeItem>(
                item =>
                {
                    using (RuntimeTrace.Create("ProcessingBlock", item != null ? item.ID : string.Empty))
                    {
                        try
                        {
                            if (item is RuntimePage)
                            {
                                RuntimePage page = (RuntimePage)item;
                                // Page 1 begins a new document, so a fresh context id is generated
                                // before RunPageProcesses stamps it on the page as
                                // _DocumentContextID_; the boolean that RunPageProcesses returns
                                // is not used here.
                                if (page.PageNumber == 1)
                                    GenerateDocumentContextID();
                                RunPageProcesses(page);
                                return page;
                            }
                        }
                        catch (System.Exception ex)
                        {
                            RaiseExceptionOccurredEvent(ex);
                        }
                        return item;
                    }
                },
                new ExecutionDataflowBlockOptions { MaxDegreeOfParallelism = maxConcurrentPages }
            );

            // Handles one item at a time under the default ActionBlock parallelism, which keeps
            // access to the pages queue and to queuedDocument sequential.
            DocumentCompletionTask = new ActionBlock<RuntimeItem>(
                item =>
                {
                    using (RuntimeTrace.Create("DocCompleteBlock", item != null ? item.ID : string.Empty))
                    {
                        try
                        {
                            if (item is RuntimePage)
                            {
                                RaisePageProcessedEvent();
                                // A page closes a document when AddPage returns true and its
                                // number reaches MaximumPages, unless end-identification results
                                // are ignored. With MaximumPages 3, the page numbered 3 dequeues
                                // up to three pages into one document, which also takes the held
                                // document's tokens that its pages did not set.
                                if (pages.AddPage((RuntimePage)item) && CheckPageLengthCondition((RuntimePage)item))
                                {
                                    var doc = CreateDocument(pages, MaximumPages);
                                    DataFlowBlock.SendAsync(source, doc);
                                }
                            }
                            else if (item is RuntimeDocument && ((RuntimeDocument)item).Pages.Count > 0)
                            {
                                // A document whose pages follow it is held for them; it does not
                                // close the pages collected so far.
                                queuedDocument = (RuntimeDocument)item;
                            }
                            else if (item != null && pages.Count > 0)
                            {
                                // Any other non-null item that arrives while pages are pending
                                // flushes them as a document and clears the held document. A
                                // page-less RuntimeDocument arriving here then becomes the new
                                // held document.
                                var doc = CreateDocument(pages, MaximumPages);
                                DataFlowBlock.SendAsync(source, doc);
                                queuedDocument = null;
                                //If we have an RuntimeDocument command it should start another document.
                                //while we have a generic RuntimeItem command it could have come from Process() and not indicate a document.
                                if(item is RuntimeDocument)
                                    queuedDocument = (RuntimeDocument)item;
                            }
                            else if (item is RuntimeDocument)
                            {
                                // With no pages pending, a page-less document first causes any
                                // previously held document to be emitted on its own, built from
                                // that document's electronic file and tokens.
                                if (queuedDocument != null)
                                {
                                    var doc = CreateDocument(queuedDocument);
                                    DataFlowBlock.SendAsync(source, doc);
                                    queuedDocument = null;
                                }
                                //An electronic document is output as a document of its own;
                                //otherwise it is queued for the pages that follow.
                                if (!IsSingleDocumentProcessing && IsElectronicDocument((RuntimeDocument)item))
                                {
                                    var document = item as RuntimeDocument;
                                    DataFlowBlock.SendAsync(source, CreateDocument(document));
                                }
                                else
                                {
                                    // In single-document processing every such document is held,
                                    // so that the next document built from pages takes its ID.
                                    queuedDocument = (RuntimeDocument)item;
                                }
                            }
                        }
                        catch (Exception ex)
                        {
                            this.RaiseExceptionOccurredEvent(ex);
                        }
                    }
                }
            );

            // LinkTo is called without completion propagation, so each stage is completed by a
            // continuation on the one before it. These continuations run whether the earlier stage
            // finished normally or faulted.
            this.IdentificationTask.Completion.ContinueWith(
                e =>
                {
                    PageProcessingTask.Complete();
                }
            );

            this.PageProcessingTask.Completion.ContinueWith(
                e =>
                {
                    DocumentCompletionTask.Complete();
                }
            );

            this.DocumentCompletionTask.Completion.ContinueWith(
                e =>
                {
                    // Leftover pages are flushed with pagesToDeque left at 0, which takes all of
                    // them. A held document is emitted on its own only when no pages remain.
                    if (pages.Count > 0)
                    {
                        var doc = CreateDocument(pages);
                        DataFlowBlock.Post(source, doc);
                    } else if (queuedDocument != null)
                    {
                        var doc = CreateDocument(queuedDocument);
                        DataFlowBlock.Post(source, doc);
                    }

                    currentPageCount = 0;
                    // Completing the buffer after the final Post lets consumers drain it and then
                    // observe that it has completed.
                    source.Complete();

                    //Set the finished state
                    IsCompleted = true;
                }
            );

            // Items enter at the identification stage, pass through the linked stages in order,
            // and leave from the output buffer.
            this.start = this.IdentificationTask;
            this.IdentificationTask.LinkTo(this.PageProcessingTask);
            this.PageProcessingTask.LinkTo(this.DocumentCompletionTask);

            this.end = source;
        }

        public override bool Process(RuntimeItem item)
        {
            // Sends the item to this block as a dataflow target without waiting for it to be
            // accepted. The value returned is the base result, false, and not whether the item was
            // accepted.
            DataFlowBlock.SendAsync(this, item);
            return base.Process(item);
        }
    }


}
