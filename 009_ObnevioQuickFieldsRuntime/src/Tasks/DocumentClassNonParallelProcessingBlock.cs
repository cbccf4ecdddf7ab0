/*
 * Assembles pages into documents one item at a time. Each incoming page may be identified, is run
 * through page processes, then numbered and queued. A document goes to an internal buffer when a
 * newly identified page arrives, when an end page is queued, or when a non-page item arrives.
 * Tokens made by page processes are carried from page to page in contextTokens and cleared
 * whenever a document is created or ended. When the action block finishes, a continuation emits
 * what is left and then completes the output buffer.
 */
using Obnevio.QuickFields.Runtime.ComponentModel;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Threading.Tasks.Dataflow;

namespace Obnevio.QuickFields.Runtime.Tasks
{
    internal class DocumentClassNonParallelProcessingBlock : DocumentClassProcessingBlock
    {
        /// <summary>
        /// Output side of the block. Every finished document is sent here, and the base class
        /// exposes this buffer as end, so downstream links read from it.
        /// </summary>
        BufferBlock<RuntimeDocument> source = new BufferBlock<RuntimeDocument>();
        /// <summary>
        /// Tokens produced by page processes on earlier pages of the current document, keyed by
        /// token name. A later page that produces the same name overwrites the earlier value.
        /// </summary>
        Dictionary<string, RuntimeToken> contextTokens = new Dictionary<string, RuntimeToken>();
        /// <summary>
        /// True when the most recently processed page was flagged for removal. It is reset by
        /// EndDocument and read by the completion continuation and by
        /// CreateDocument(RuntimeDocument).
        /// </summary>
        bool removedLastPage;

        public DocumentClassNonParallelProcessingBlock(DocumentClassRuntimeConfiguration config)
            : base(config)
        {
            LoadConfigurations(config.IdentificationProcesses, config.PageProcesses);

            InitializeBlocks();
        }

        public override void InitializeBlocks()
        {
            // One message at a time and one message per task. Every Process call reads and changes
            // pages, contextTokens, removedLastPage and queuedDocument without locking, so items
            // must be handled strictly in arrival order.
            DocumentCompletionTask = new ActionBlock<RuntimeItem>(item => Process(item), new ExecutionDataflowBlockOptions() { MaxDegreeOfParallelism = 1, MaxMessagesPerTask = 1 });

            // Runs once the action block finishes, whether it completed or faulted. It emits
            // leftover work in priority order: queued pages first, else the held document, else an
            // empty document when the final page was removed.
            DocumentCompletionTask.Completion.ContinueWith(e =>
            {
                if (pages.Count > 0)
                {
                    DataflowBlock.Post(source, CreateDocument(pages));
                }
                else if (queuedDocument != null)
                {
                    DataflowBlock.Post(source, CreateDocument(queuedDocument));
                }
                else if (removedLastPage)
                {
                    // send empty document for removed last page
                    DataflowBlock.Post(source, CreateDocument(new RuntimeDocument()));
                }
                // The buffer is completed only after the last Post, so downstream blocks receive
                // the final document before they see completion.
                source.Complete();
                IsCompleted = true;
            });

            // start receives incoming items and end supplies outgoing documents. The base class
            // forwards its target and source interface calls to these two.
            start = DocumentCompletionTask;
            end = source;
        }

        /// <summary>
        /// Closes the current document. With no argument it builds one from the pending pages;
        /// otherwise it wraps the given document. A new context ID is then generated for the next
        /// document.
        /// </summary>
        private void EndDocument(RuntimeDocument document = null)
        {
            // These are cleared before the document is built, so the token copy in
            // CreateDocument(RuntimeDocument) never runs on this path. It only applies in the
            // completion continuation.
            contextTokens.Clear();
            removedLastPage = false;

            if (document == null)
            {
                // The returned send task is not awaited. The buffer was created with default
                // options and is unbounded, so it accepts the document without waiting.
                DataflowBlock.SendAsync(source, CreateDocument(pages));
            }
            else
            {
                DataflowBlock.SendAsync(source, CreateDocument(document));
            }
            GenerateDocumentContextID();
        }

        /// <summary>
        /// Every stored context token is set on the page before its page processes run. Every token
        /// those processes produce is then copied back into contextTokens for the next page.
        /// </summary>
        public override bool RunPageProcesses(RuntimePage page)
        {
            // With no page processes, the page counts as satisfying its criteria and no tokens are
            // carried.
            if (!HasPageProcesses)
            {
                return true;
            }

            foreach (var token in contextTokens.Values)
            {
                // Aggregated tokens are flagged as session tokens only under single-document
                // processing.
                var isSessionToken = IsSingleDocumentProcessing && token.IsAggregatedToken;
                page.SetToken(token, isSessionToken);
            }

            var criteriaSatisfied = base.RunPageProcesses(page);
            var tokens = page.GetProcessTokens();
            foreach (var token in tokens)
            {
                // A fresh token is stored rather than the page's own instance. DataType is copied
                // separately because it is not among the constructor arguments used here.
                var newToken = new RuntimeToken(token.Name, token.Value, false, token.IsAggregatedToken, true, true, token.DocumentClass);
                newToken.DataType = token.DataType;
                contextTokens[token.Name] = newToken;
            }

            return criteriaSatisfied;
        }

        protected override RuntimeDocument CreateDocument(PageQueue pages, int pagesToDeque = 0)
        {
            // Each page-built document starts with no carried tokens, so values from one document
            // do not leak into the next.
            contextTokens.Clear();

            return base.CreateDocument(pages, pagesToDeque);
        }

        protected override RuntimeDocument CreateDocument(RuntimeDocument originalDocument)
        {
            // A removed last page may still have left tokens from its page processes. They are
            // copied onto the document so they are not lost with the page; for example, Total=42
            // set by that page still appears on the emitted document.
            if (removedLastPage && contextTokens.Count > 0)
            {
                foreach (var token in contextTokens)
                {
                    var t = token.Value;
                    originalDocument.SetToken(t.Name, t.Value, t.IsAggregatedToken, t.IsDocumentToken);
                }
            }

            contextTokens.Clear();

            return base.CreateDocument(originalDocument);
        }

        /// <summary>
        /// Returns true when the item finishes by emitting a document: an added end page, a
        /// non-page item that closed pending pages, or a document sent on directly. Every other
        /// path returns false, including exceptions and pages that closed an earlier document on
        /// arrival.
        /// </summary>
        public override bool Process(RuntimeItem item)
        {
            using (var trace = new DebugTrace(item))
            {
                try
                {
                    if (item is RuntimePage)
                    {
                        var page = item as RuntimePage;

                        // run identification processes
                        if (ShouldRunIdentification && !page.IsIdentified)
                        {
                            // Pages already marked identified skip identification. With
                            // IgnoreIdentificationResult set, the processes still run but their
                            // result is discarded.
                            var criteriaSatisfied = RunIdentificationProcesses(page);

                            if (!IgnoreIdentificationResult)
                            {
                                page.IsIdentified = criteriaSatisfied;
                                trace.Write("Newly IDed document.");
                            }
                        }

                        // A newly identified page starts a new document, so any pages already
                        // queued are closed first.
                        if (page.IsIdentified && pages.Count > 0)
                        {
                            EndDocument();
                        }

                        // 1-based position among the pages currently queued; for example, 3 when
                        // two pages are pending.
                        page.PageNumber = pages.Count + 1;

                        // RunPageProcesses sits on the left, so page processes run even when there
                        // are no end-page processes. The result counts as an end match only if
                        // end-page processes exist.
                        var criteriaMatched = RunPageProcesses(page) && HasEndPageProcesses;

                        // Recorded before the removal check, so the completion continuation knows
                        // whether the final page was dropped.
                        removedLastPage = page.RemovePage;

                        // is a removed page, don't send downstream
                        if (page.RemovePage)
                        {
                            trace.Write("Is removed page.");
                            return false;
                        }

                        trace.Write("Not removed.");

                        // if we ignore the result of end page processes,
                        // then have a length condition control when a
                        // document ends
                        if (!IgnoreEndIdentificationResult)
                        {
                            // When IgnoreEndIdentificationResult is set, IsEndPage is not assigned
                            // here and keeps whatever value the page already had.
                            page.IsEndPage = criteriaMatched || CheckPageLengthCondition(page);
                        }

                        RaisePageProcessedEvent();

                        // new ID, send the current document
                        if (HasIdentificationProcesses && page.IsIdentified && pages.Count > 0)
                        {
                            EndDocument();
                        }

                        // The end page belongs to the document it closes. It is queued first and
                        // the document is emitted only if AddPage accepted it.
                        var addResult = pages.AddPage(page);
                        if (addResult && page.IsEndPage)
                        {
                            trace.Write("Is end page.");
                            EndDocument();
                            return true;
                        }
                    }
                    else
                    {
                        // A non-page item marks a document boundary, so pending pages are emitted
                        // before anything else.
                        if (pages.Count > 0)
                        {
                            EndDocument();
                            trace.Write("New document.  End current document.");
                            // The previously held document is cleared. The incoming item is held
                            // instead only if it is a RuntimeDocument.
                            queuedDocument = null;

                            // if the document has an electronic document
                            // file, we have to send it on
                            // but we don't want to reference the document
                            // we want to create a duplicate
                            if (item is RuntimeDocument)
                            {
                                queuedDocument = (RuntimeDocument)item;
                            }

                            return true;
                        }
                        else if (item is RuntimeDocument)
                        {
                            // destinations will be run only if the document
                            // does not contain an electronic document file
                            if (!IsSingleDocumentProcessing && IsElectronicDocument((RuntimeDocument)item))
                            {
                                // Outside single-document processing, an electronic document
                                // arriving with no pending pages is sent on at once as its own
                                // document.
                                EndDocument((RuntimeDocument)item);
                                return true;
                            }
                            else
                            {
                                // Otherwise the document is held. The completion continuation
                                // emits it if no pages are queued by then.
                                queuedDocument = (RuntimeDocument)item;
                            }
                        }
                    }
                }
                catch (Exception ex)
                {
                    // Failures are reported through the exception event instead of faulting the
                    // action block, so later items keep flowing.
                    RaiseExceptionOccurredEvent(ex);
                }
            }

            return false;
        }
    }
}
