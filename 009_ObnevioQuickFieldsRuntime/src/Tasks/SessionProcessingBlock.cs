using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Threading.Tasks.Dataflow;
using Obnevio.QuickFields.Runtime.ComponentModel;

namespace Obnevio.QuickFields.Runtime.Tasks
{
    internal class SessionProcessingBlock : RuntimeProcessingBlock
    {
        /*
         * TPLs:
         * 1. PreProcessingTask - Transform: All items go through pre-processing, each produces 1 page.
         * 2. IdentificationTask - Action: Documents and Pages go through identification single threaded.
         * 3. ProcessingTasks - Create one task per Document class.
         * 4. Finalizing - Creates documents before the end result is sent to the output writer.
         */

        #region Constants

        private const int UnidentifiedDocumentClassIndex = -1;
        private const int UnInitializedIndex = -2;
        private const string IDTokenName = "_IDToken_";

        #endregion

        #region Fields


        /// <summary>
        /// Class has pre-processing steps.
        /// </summary>
        private readonly bool hasPreProcesses;

        private readonly ConcurrentDictionary<int, DocumentClassProcessingBlock> documentClasses;

        private readonly DocumentClassProcessingBlock unidentifiedProcessingBlock;

        private readonly bool processEDocs;

        private readonly string contextID;

        private DocumentClassInfo currentDocumentClassInfo;


        #endregion

        #region Constructors/finalizers

        /// <summary>
        /// Initializes a new instance of the <see cref="SessionProcessingBlock"/> class.
        /// </summary>
        /// <param name="sessionConfig">Runtime configuration of the session.</param>
        /// <param name="docClassBlocks">Processing blocks of the document classes that make up the current session.</param>
        /// <param name="unidentifiedDocumentBlock">Processing block for unidentified documents.</param>
        /// <param name="contextID">The context identifier.</param>
        public SessionProcessingBlock(SessionRuntimeConfiguration sessionConfig, IEnumerable<DocumentClassProcessingBlock> docClassBlocks,
            DocumentClassProcessingBlock unidentifiedDocumentBlock, string contextID) : base(sessionConfig.OutputDirectory)
        {
            hasPreProcesses = !string.IsNullOrEmpty(sessionConfig.PreProcesses);
            processEDocs = sessionConfig.ProcessElectronicDocuments;
            SessionName = sessionConfig.Name;
            // The state starts as uninitialized (-2), so the first item always triggers
            // identification and no flush is sent.
            currentDocumentClassInfo = new DocumentClassInfo { Rank = UnInitializedIndex };
            this.contextID = contextID;
            foreach (KeyValuePair<string, string> variable in sessionConfig.Variables)
                Variables[variable.Key] = variable.Value;

            // This is a concurrency hint for the dictionary: twice the processor count. Capacity
            // is set to the number of classes.
            var concurrencyLevel = Environment.ProcessorCount * 2;
            documentClasses = new ConcurrentDictionary<int, DocumentClassProcessingBlock>(concurrencyLevel,
                docClassBlocks.Count());

            int counter = 0;
            foreach (var block in docClassBlocks)
            {
                // Keys are 0-based positions in the given sequence. That position is the rank used
                // for routing and for breaking ties when several classes match.
                documentClasses[counter++] = block;
            }

            unidentifiedProcessingBlock = unidentifiedDocumentBlock;

            //set up preprocessing
            if (hasPreProcesses)
                LoadPreProcesses(sessionConfig.PreProcesses);

            InitializeBlocks();
        }


        #endregion

        #region Properties

        /// <summary>
        /// Gets or sets a value that indicates the moment between document classes when identifications should be run.
        /// </summary>
        /// <remarks>
        /// When a DC has page length identifications and we're sure of page length the next DC subsequent pages should not be tested for early identification.
        /// </remarks>
        private bool IsIdentificationNeeded { get; set; }

        #endregion

        #region Methods

        public override void InitializeBlocks()
        {
            IsIdentificationNeeded = true;

            //set up pre-processing
            PreProcessingTask = new TransformManyBlock<RuntimeItem, RuntimeItem>(RunPreProcesses,
                                                                        new ExecutionDataflowBlockOptions
                                                                        {
                                                                            MaxDegreeOfParallelism = -1
                                                                        });
            PreProcessingTask.LinkTo(buffer);

            //set up other doc class blocks
            var doctasks = new List<Task>();

            foreach (var kvp in documentClasses)
            {
                var b = kvp.Value;
                b.LinkTo(source);
                doctasks.Add(b.Completion);
            }

            //set up identification task
            var act = new Func<Task>(async () =>
            {
                while (await buffer.OutputAvailableAsync())
                {
                    RuntimeItem item;
                    while (buffer.TryReceive(out item))
                    {
                        var db = GetDocumentClassBlock(item);
                        if (db != null)
                        {
                            if (db.Process(item))
                            {
                                // After a non-parallel block has accepted an item, routing resets
                                // to uninitialized, so the next item is identified from scratch.
                                if (db is DocumentClassNonParallelProcessingBlock)
                                {
                                    SetCurrentDocumentClass(UnInitializedIndex, false);
                                }
                            }
                        }
                    }
                }
            });

            // Only after the identification loop has drained the buffer and exited are all class
            // blocks and the unidentified block completed. This means no item can be routed to a
            // block that has already completed. A loop that failed is reported before that.
            Task.Run(act).ContinueWith(t =>
            {
                if (t.IsFaulted)
                    RaiseExceptionOccurredEvent(t.Exception.InnerException);
                foreach (var kvp in documentClasses)
                {
                    kvp.Value.Complete();
                }
                unidentifiedProcessingBlock.Complete();
            });

            //unidentified pages are final, they are not asynchronous
            unidentifiedProcessingBlock.LinkTo(source);
            doctasks.Add(unidentifiedProcessingBlock.Completion);

            //set up final linking
            Task.WhenAll(doctasks).ContinueWith(t =>
            {
                // Updated variables are raised once, after all output has been produced and before End
                // completes, so a caller finishing on End's completion has them.
                RaiseUpdateVariablesEvent(contextID);
                end.Complete();
            });

            //mark blocks
            start = PreProcessingTask;
            end = source;

            //set up error conditions
            start.Completion.ContinueWith(t =>
            {
                PreProcessingTask.Complete();
            });
            // The buffer is completed when pre-processing ends. That in turn ends the
            // identification loop.
            PreProcessingTask.Completion.ContinueWith(t =>
            {
                buffer.Complete();
            });
        }

        /// <summary>
        /// Gets a collection of <see cref="RuntimeVariable"/> that have been updated.
        /// </summary>
        /// <returns>A collection of <see cref="RuntimeVariable"/> that have been updated.</returns>
        public override IEnumerable<RuntimeVariable> GetUpdatedVariables()
        {
            var list = new List<RuntimeVariable>();
            foreach (var kvp in Variables)
            {
                list.Add(new RuntimeVariable(kvp.Key, kvp.Value, null));
            }
            foreach (var docClass in documentClasses.Values)
            {
                foreach (var item in docClass.GetUpdatedVariables())
                {
                    list.Add(item);
                }
            }
            return list;
        }

        /// <summary>
        /// Identifies which Document Class block should handle the next <see cref="RuntimePage"/>.
        /// </summary>
        /// <param name="item"></param>
        /// <returns>Returns a <see cref="DocumentClassProcessingBlock"/> </returns>
        private DocumentClassProcessingBlock GetDocumentClassBlock(RuntimeItem item)
        {
            // A flush signal ends the current document and resets routing to uninitialized. It is
            // not forwarded to any class here, so null is returned.
            if (item.IsFlushSignal)
            {
                SetCurrentDocumentClass(UnInitializedIndex, true);
                return null;
            }

            if (!this.IsIdentificationNeeded)
            {
                if (currentDocumentClassInfo.IsFixedPageLength)
                {
                    //if we're counting check the total count 
                    currentDocumentClassInfo.PageCount = currentDocumentClassInfo.PageCount + 1;
                    // Leaving the fixed-length run happens once the counter passes the class's
                    // maximum or a new electronic document arrives. Example: with MaximumPages 3,
                    // pages 2 and 3 stay in the class, and page 4 resets the state and is
                    // identified afresh.
                    if (currentDocumentClassInfo.PageCount > currentDocumentClassInfo.MaxPageCount || item is RuntimeDocument)
                    {
                        //we've counted too many pages or reached a new document, reset and try to identify
                        this.currentDocumentClassInfo.PageCount = 0;
                        this.currentDocumentClassInfo.Rank = UnInitializedIndex;
                        this.IsIdentificationNeeded = true;
                    }
                    else
                    {
                        return documentClasses[currentDocumentClassInfo.Rank];
                    }
                }
                else
                {
                    // With end-page processes and no fixed length, pages stay with the class until
                    // a flush or a completed document resets the state to uninitialized.
                    return documentClasses[currentDocumentClassInfo.Rank];
                }
            }

            // get id index 
            int idIndex;
            // Identification runs only once per item. The result is cached on the item, so an item
            // seen again reuses the stored index.
            if (item.IdentificationIndex == UnInitializedIndex)
            {
                var i = RunIdentifications(item);
                item.IdentificationIndex = i;

                if (i >= 0 && documentClasses[i].HasIdentificationProcesses && item is RuntimePage)
                    ((RuntimePage)item).IsIdentified = true;
            }
            idIndex = item.IdentificationIndex;

            // An unidentified page that arrives while an identified class is still filling a
            // document is kept in that document rather than starting an unidentified one.
            if (idIndex == UnidentifiedDocumentClassIndex)
            {
                // none found
                if (currentDocumentClassInfo != null && currentDocumentClassInfo.Rank == UnInitializedIndex)
                {
                    // create new
                    SetCurrentDocumentClass(UnidentifiedDocumentClassIndex);
                    return unidentifiedProcessingBlock;
                }
                else if (currentDocumentClassInfo != null && currentDocumentClassInfo.Rank == UnidentifiedDocumentClassIndex)
                {
                    return unidentifiedProcessingBlock;
                }
                else
                {
                    // use currently filling new document
                    return documentClasses[currentDocumentClassInfo.Rank];
                }
            }
            else
            {
                // close current document if needed
                SetCurrentDocumentClass(idIndex);

                // use new doc class
                return documentClasses[idIndex];
            }
        }

        private void SetCurrentDocumentClass(int dcIndex, bool flush = false)
        {
            if (currentDocumentClassInfo.Rank != dcIndex)
            {
                if (currentDocumentClassInfo.Rank != UnInitializedIndex)
                {
                    if (currentDocumentClassInfo.Rank != UnidentifiedDocumentClassIndex)
                    {
                        // Before the current class changes, the previous identified class is
                        // always sent a flush signal, so the document it was filling is closed
                        // before pages go elsewhere.
                        documentClasses[currentDocumentClassInfo.Rank].Process(RuntimeItem.FlushSignal);
                    }
                    else if (currentDocumentClassInfo.PageCount > 0 || flush)
                    {
                        unidentifiedProcessingBlock.Process(RuntimeItem.FlushSignal);
                    }
                }

                //update current doc class
                currentDocumentClassInfo.Rank = dcIndex;
                currentDocumentClassInfo.MaxPageCount = 0;
                // An unidentified run starts its count at 1 so that the page that opened it counts
                // as content. A later switch away then flushes the unidentified block even when no
                // explicit flush was asked for.
                currentDocumentClassInfo.PageCount = dcIndex == UnidentifiedDocumentClassIndex ? 1 : 0;
                currentDocumentClassInfo.HasEndPageIdentifications = false;
                currentDocumentClassInfo.HasFirstPageIdentifications = false;
                this.IsIdentificationNeeded = true;

                if (dcIndex != UnidentifiedDocumentClassIndex && dcIndex != UnInitializedIndex)
                {
                    //if the new index is not -1 or -2 the identification engine was able to categorize this item into a DCC
                    var newDocClass = documentClasses[dcIndex];
                    currentDocumentClassInfo.HasEndPageIdentifications =
                        newDocClass.HasEndPageProcesses;
                    currentDocumentClassInfo.HasFirstPageIdentifications =
                        newDocClass.HasIdentificationProcesses;

                    // A fixed page length or end-page processes let the following pages go
                    // straight to this class without running identification. The page that
                    // triggered the switch counts as page 1.
                    if (newDocClass.HasFixedPageLength)
                    {
                        this.IsIdentificationNeeded = false;
                        currentDocumentClassInfo.PageCount = 1;
                        currentDocumentClassInfo.MaxPageCount = newDocClass.MaximumPages;
                    }
                    else if (newDocClass.HasEndPageProcesses)
                    {
                        //don't track page counter on the first page
                        this.IsIdentificationNeeded = false;
                        currentDocumentClassInfo.PageCount = 1;
                    }
                }
            }
        }

        /// <summary>
        /// Executes any pre-processing steps if this item is a RuntimePage and returns a <see cref="RuntimeDocument"/> that contains the
        /// <see cref="RuntimePage"/>.
        /// </summary>
        /// <param name="item">The <see cref="RuntimeItem"/>.</param>
        /// <returns>Returns a <see cref="RuntimeDocument"/> that contains the <see cref="RuntimePage"/>.</returns>
        private IEnumerable<RuntimeItem> RunPreProcesses(RuntimeItem item)
        {
            using (RuntimeTrace.Create("PreProcessing", item.ID, string.Format("IsPage: {0}", item is RuntimePage)))
            {
                if (item is RuntimePage && hasPreProcesses)
                {
                    var page = item as RuntimePage;
                    RunProcesses(GetPreProcessConfigName(), page, null);
                    return new List<RuntimeItem>() { page };
                }
                else if (item is RuntimeDocument)
                {
                    var doc = item as RuntimeDocument;
                    if (!string.IsNullOrEmpty(doc.ElectronicDocumentFile) || doc.Pages.Count > 0)
                    {
                        RuntimeDocument runtimeDocument;
                        if (hasPreProcesses && processEDocs)
                        {
                            runtimeDocument = RunDocumentProcesses(GetPreProcessConfigName(), doc, null);

                        }
                        else
                        {
                            runtimeDocument = doc;
                        }

                        // A document that yields no pages falls through and is passed on unchanged
                        // as a single item.
                        if (runtimeDocument.Pages.Count > 0)
                        {
                            var newList = new List<RuntimeItem>();

                            // The first page carries the electronic file, the start-of-document
                            // marker, the document's tokens and its messages. Tokens the page
                            // already has are not overwritten.
                            var firstPage = runtimeDocument.Pages[0];
                            firstPage.ElectronicFile = doc.ElectronicDocumentFile;
                            firstPage.IsStartOfDocument = true;
                            foreach (RuntimeToken token in doc.GetInternalTokens()) {
                                if (!firstPage.ContainsToken(token.Name))
                                    firstPage.SetToken(token, false);
                            }

                            foreach (RuntimeMessage msg in runtimeDocument.Messages) {
                                firstPage.Messages.Add(msg);
                            }

                            // The flush placed ahead of the pages closes whatever document was
                            // being filled before this electronic document's pages are routed.
                            newList.Add(RuntimeItem.FlushSignal); // going to need spacer
                            foreach (RuntimePage p in runtimeDocument.Pages)
                            {
                                if(hasPreProcesses)
                                    RunProcesses(GetPreProcessConfigName(), p, null);

                                newList.Add(p);
                            }
                            return newList.ToArray();
                        }
                    }
                }
            }
            return new[] { item };
        }

        /// <summary>
        /// Performs the identification script on a page and returns the document class rank.
        /// </summary>
        /// <param name="item">The runtime item to check.</param>
        /// <returns>-1 for no item found else its rank.</returns>
        private int RunIdentifications(RuntimeItem item)
        {
            var bag = new ConcurrentBag<int>();

            // The identification checks for different classes run concurrently, so each class's
            // identification processes must tolerate running alongside those of other classes on
            // the same item.
            System.Threading.Tasks.Parallel.ForEach(documentClasses, new ParallelOptions() { MaxDegreeOfParallelism = Environment.ProcessorCount }, kvp =>
            {
                if (RunBlockIdentification(kvp.Value, item))
                {
                    bag.Add(kvp.Key);
                }
            });

            if (bag.Count > 0)
            {
                // When several classes match, the lowest index wins. This makes the result
                // independent of the order in which the parallel checks finish.
                return bag.Min();
            }

            return UnidentifiedDocumentClassIndex;
        }

        private bool RunBlockIdentification(DocumentClassProcessingBlock docBlock, RuntimeItem item)
        {
            if (docBlock.RunIdentificationProcesses(item))
                return true;
            return false;
        }

        private string GetPreProcessConfigName()
        {
            return string.Format("PreProcess_{0}", this.SessionName);
        }

        private void LoadPreProcesses(string preProcesses)
        {
            if (hasPreProcesses)
            {
                var name = String.Format("PreProcess_{0}", this.SessionName);
                LoadConfiguration(name, preProcesses);
            }
        }
        private TransformManyBlock<RuntimeItem, RuntimeItem> PreProcessingTask;
        private BufferBlock<RuntimeDocument> source = new BufferBlock<RuntimeDocument>();
        private BufferBlock<RuntimeItem> buffer = new BufferBlock<RuntimeItem>();
        public readonly string SessionName;

        #endregion Methods
    }
}
