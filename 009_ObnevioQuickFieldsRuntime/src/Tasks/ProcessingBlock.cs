/*
 * Runs a post-processing configuration over whole documents in a dataflow pipeline. The
 * constructor loads the configured processes under a key built from the configuration name, then
 * builds the blocks. Each incoming document has every page processed, then its pages flagged for
 * removal are dropped and the rest renumbered, and the document is passed to the output buffer.
 * Items that are not documents produce no output, and exceptions are reported through the
 * exception event.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using CS4 = System.Threading.Tasks.Dataflow;
using Obnevio.QuickFields.Runtime.Tasks;

namespace Obnevio.QuickFields.Runtime.Tasks
{
    internal class ProcessingBlock : RuntimeProcessingBlock
    {
        private readonly string configurationName;
        PageQueue pages;
        ProcessingRuntimeConfiguration configuration;
        public ProcessingBlock(ProcessingRuntimeConfiguration config) : base(config.OutputDirectory)
        {
            // The same key is used to load the processes and, for each page, to run them.
            this.configurationName = "PostProcess_" + config.Name;
            this.pages = new PageQueue();
            this.configuration = config;
            LoadConfiguration(configurationName, config.Processes);
            InitializeBlocks();
        }

        public override void InitializeBlocks()
        {

            CS4::BufferBlock<RuntimeDocument> output = new CS4::BufferBlock<RuntimeDocument>();
            CS4::ActionBlock<RuntimeItem> processOne = new CS4::ActionBlock<RuntimeItem>(item =>
            {

                try
                {
                    if (item.IsDocument)
                    {
                        RuntimeDocument doc = item as RuntimeDocument;
                        int pageCount = doc.Pages.Count;
                        string documentContextID = Guid.NewGuid().ToString("D");
                        // Pages run in parallel only when the configuration allows it, otherwise
                        // one at a time. Every page of a document gets the same new context ID and
                        // the page count before its processes run.
                        Parallel.ForEach( doc.Pages ,new ParallelOptions() { MaxDegreeOfParallelism = this.configuration.CanBeParallelized ? Environment.ProcessorCount : 1 }, page =>
                        {
                            page.SetToken("Page Count", pageCount);
                            page.SetToken("_DocumentContextID_", documentContextID);
                            RunProcesses(this.configurationName, page, null);
                        });

                        // ToList takes a snapshot of the pages before any are removed from
                        // doc.Pages.
                        IEnumerable<RuntimePage> pagesToDelete = doc.Pages.Where(p => p.RemovePage).ToList();

                        if (pagesToDelete.Any())
                        {
                            for (int i = 0; i < pagesToDelete.Count(); i++)
                            {
                                RuntimePage p = pagesToDelete.ElementAt(i);
                                doc.RemovePage(p);
                            }
                            // Renumbering closes the gaps: with pages 1 to 4 and page 2 removed,
                            // the remaining pages become 1, 2 and 3.
                            int pageNumber = 0;
                            foreach (RuntimePage remainingPage in doc.Pages)
                            {
                                remainingPage.PageNumber = ++pageNumber;
                            }
                        }

                        CS4.DataflowBlock.SendAsync(output, doc);
                    }

                }
                catch (Exception e)
                {
                    RaiseExceptionOccurredEvent(e);
                }

            }, new CS4::ExecutionDataflowBlockOptions() { MaxDegreeOfParallelism = 1 });


            // Completing output when processOne finishes lets downstream blocks see the end of the
            // stream.
            processOne.Completion.ContinueWith(e =>
            {
                output.Complete();
            });
            start = processOne;
            end = output;
        }

        public override IEnumerable<RuntimeVariable> GetUpdatedVariables()
        {
            return new List<RuntimeVariable>();
        }
    }
}
