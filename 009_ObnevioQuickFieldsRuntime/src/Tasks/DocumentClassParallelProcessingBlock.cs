/*
 * Splits document assembly into a three-stage dataflow pipeline. An identification stage and a
 * pass-through stage each handle up to one item per processor core at a time. A sequential
 * completion stage numbers pages, runs page processes and groups pages into documents sent to a
 * buffer. Non-page items flush pending pages and may be held in queuedDocument, whose electronic
 * document file is copied onto the next page-built document. Completion moves down the stages
 * through continuations, and the last continuation emits leftovers and completes the buffer.
 */
using System;
using System.Threading.Tasks.Dataflow;

namespace Obnevio.QuickFields.Runtime.Tasks
{
    internal class DocumentClassParallelProcessingBlock : DocumentClassProcessingBlock
    {
        /// <summary>
        /// Parallelism limit for the first two stages, set to the processor count.
        /// </summary>
        readonly int maxConcurrentPages;

        public DocumentClassParallelProcessingBlock(DocumentClassRuntimeConfiguration config)
            : base(config)
        {
            maxConcurrentPages = Environment.ProcessorCount;

            LoadConfigurations(config.IdentificationProcesses, config.PageProcesses);
            InitializeBlocks();
        }

        public override void InitializeBlocks()
        {
            var source = new BufferBlock<RuntimeDocument>();

            // Identification of different pages runs concurrently. TransformBlock keeps output in
            // input order by default, so the later stages still see pages in arrival order.
            IdentificationTask = new TransformBlock<RuntimeItem, RuntimeItem>(item =>
            {
                try
                {
                    if (item is RuntimePage)
                    {
                        var page = item as RuntimePage;

                        if (ShouldRunIdentification)
                        {
                            // The overridden RunIdentificationProcesses records the outcome on the
                            // page itself, so the returned value is not needed here. The page is
                            // passed on either way.
                            var criteriaSatisfied = RunIdentificationProcesses(page);

                            // if identification results do not matter
                            if (!IgnoreIdentificationResult)
                            {
                                return page;
                            }
                        }

                        return page;
                    }
                }
                catch (Exception ex)
                {
                    RaiseExceptionOccurredEvent(ex);
                }

                // Non-page items, and pages whose identification threw, pass on unchanged.
                return item;
            }, new ExecutionDataflowBlockOptions() { MaxDegreeOfParallelism = maxConcurrentPages });

            // Passes every item through unchanged. Page processes run later, in the sequential
            // completion stage.
            Func<RuntimeItem, RuntimeItem> PageProcessing = item =>
            {
                return item;
            };

            PageProcessingTask = new TransformBlock<RuntimeItem, RuntimeItem>(PageProcessing, new ExecutionDataflowBlockOptions() { MaxDegreeOfParallelism = maxConcurrentPages });

            // Default options give this action block a parallelism of one, so only one item at a
            // time touches the pages queue and queuedDocument.
            DocumentCompletionTask = new ActionBlock<RuntimeItem>(item =>
            {
                try
                {
                    if (item is RuntimePage)
                    {
                        var page = item as RuntimePage;

                        // A page flagged as the start of a document closes the pages collected so
                        // far.
                        if (pages.Count > 0 && page.IsStartOfDocument)
                        {
                            DataflowBlock.SendAsync(source, CreateDocument(pages));
                        }

                        RaisePageProcessedEvent();

                        if (pages.Count != 0 || IgnoreIdentificationResult)
                        {
                            // if a document contains identification processes
                            // and has processed a new page id > 1
                            if (page.IsIdentified && HasIdentificationProcesses && !IgnoreIdentificationResult)
                            {
                                // An identified page also closes pending pages, unless
                                // identification results are ignored.
                                DataflowBlock.SendAsync(source, CreateDocument(pages));
                            }
                        }

                        page.PageNumber = pages.Count + 1;

                        // The first page of each document gets a new context ID before its page
                        // processes run.
                        if (page.PageNumber == 1)
                        {
                            GenerateDocumentContextID();
                        }

                        // Page processes run here one page at a time, before the page is queued.
                        // Their result is not used.
                        RunPageProcesses(page);
                        pages.AddPage(page);
                    }
                    else
                    {

                        // if we receive another document or the end of the document setup (any message)
                        // finish up the remaining pages
                        // check whether there is a previously received document
                        // because we don't want to change a document that has already been
                        // sent to the source buffer

                        // document off of another item will be received
                        // need to do additional processing if new id is received
                        // or if end of doc setting is something other than Next Document
                        if (pages.Count > 0)
                        {
                            // The held document's electronic file, if it has one, is copied onto
                            // the page-built document so it travels downstream with it.
                            var doc = CreateDocument(pages);
                            if (queuedDocument != null && !string.IsNullOrEmpty(queuedDocument.ElectronicDocumentFile))
                            {
                                doc.ElectronicDocumentFile = queuedDocument.ElectronicDocumentFile;
                            }
                            DataflowBlock.SendAsync(source, doc);
                            queuedDocument = null;
                            if (item.IsDocument)
                            {
                                queuedDocument = (RuntimeDocument)item;
                            }
                        }
                        else
                        {
                            // With no pending pages, any previously held document is emitted
                            // before the incoming one takes its place.
                            if (queuedDocument != null)
                            {
                                DataflowBlock.SendAsync(source, CreateDocument(queuedDocument));
                            }

                            if (item.IsDocument)
                            {
                                queuedDocument = (RuntimeDocument)item;
                            }
                        }
                    }
                }
                catch (Exception ex)
                {
                    RaiseExceptionOccurredEvent(ex);
                }

            });

            // The links are created without completion propagation. These continuations pass each
            // stage's completion on to the next, whether that stage completed or faulted.
            IdentificationTask.Completion.ContinueWith(e => { PageProcessingTask.Complete(); });
            PageProcessingTask.Completion.ContinueWith(e => { DocumentCompletionTask.Complete(); });
            // Final flush: pending pages, carrying the held document's electronic file, take
            // precedence over the held document. The buffer is completed afterward.
            DocumentCompletionTask.Completion.ContinueWith(e =>
            {
                if (pages.Count > 0)
                {
                    var doc = CreateDocument(pages);
                    if (queuedDocument != null && !string.IsNullOrEmpty(queuedDocument.ElectronicDocumentFile))
                    {
                        doc.ElectronicDocumentFile = queuedDocument.ElectronicDocumentFile;
                    }
                    DataflowBlock.Post(source, doc);
                }
                else if (queuedDocument != null)
                {
                    DataflowBlock.Post(source, CreateDocument(queuedDocument));
                }

                source.Complete();
                IsCompleted = true;
            });

            start = IdentificationTask;
            IdentificationTask.LinkTo(PageProcessingTask);
            PageProcessingTask.LinkTo(DocumentCompletionTask);
            end = source;
        }

        /// <summary>
        /// OR-ing keeps a page identified once it has been; for example, IsIdentified already true
        /// plus a false result leaves it true.
        /// </summary>
        public override bool RunIdentificationProcesses(RuntimeItem item)
        {
            var result = base.RunIdentificationProcesses(item);

            var page = item as RuntimePage;
            if (page != null)
            {
                page.IsIdentified = page.IsIdentified || result;
            }

            return result;
        }

        public override bool Process(RuntimeItem item)
        {
            // Offers the item to this block's own pipeline through its target interface without
            // awaiting the send, then also delegates to the base implementation.
            DataflowBlock.SendAsync(this, item);

            return base.Process(item);
        }
    }
}
