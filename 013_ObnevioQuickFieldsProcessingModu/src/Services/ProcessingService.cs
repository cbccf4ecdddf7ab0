/*
 * Receives scanned pages and documents through aggregator events and pushes them through a
 * Dataflow chain: a buffer, the runtime built from the current configuration, and an action block
 * that turns each finished runtime document into a stored or queued document. Scanning-started
 * builds a fresh chain and resets the statistics. Completing the buffer lets completion flow down
 * the chain, which ends by publishing a completed event with page, document and speed figures and
 * saving session variables. While paused, scanned items and finished documents wait in queues
 * until Stop either flushes or deletes them. Reprocessing of existing documents and pages uses the
 * same runtimes but routes results to updates.
 */
using Obnevio.QuickFields.Configuration;
using Obnevio.QuickFields.Connection;
using Obnevio.QuickFields.Enums;
using Obnevio.QuickFields.Events;
using Obnevio.QuickFields.ExceptionHandling;
using Obnevio.QuickFields.Interfaces;
using IProcessingService = Obnevio.QuickFields.Interfaces.IProcessingService;
using Obnevio.QuickFields.Models;
using Obnevio.QuickFields.Models.Fields;
using Obnevio.QuickFields.ProcessingModule.Extensions;
using Obnevio.QuickFields.Runtime;
using Obnevio.QuickFields.Utilities;
using Microsoft.Practices.Prism.PubSubEvents;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Diagnostics;
using System.Globalization;
using System.Linq;
using System.Threading.Tasks.Dataflow;

namespace Obnevio.QuickFields.ProcessingModule.Services
{
    /// <summary>
    /// The state field decides whether incoming scan events are processed, queued or dropped, and
    /// whether finished documents are handed on or held back.
    /// </summary>
    public class ProcessingService : IProcessingService
    {
        private readonly IEventAggregator eventAggregator;
        private readonly IBatchService batchManager;
        private readonly IApplicationManagementService appManager;
        private readonly IDocumentProcessingService documentProcessingService;
        private readonly IStorageService storageService;
        private readonly IAccountService accountService;
        private readonly IDocumentValidationService documentValidationService;
        private readonly ILocalDocumentService localDocumentService;
        /// <summary>
        /// Latest value of each runtime variable by name, filled from the runtime's
        /// VariablesUpdated event and the count logic, and written back to the session when a run
        /// completes.
        /// </summary>
        private readonly ConcurrentDictionary<string, RuntimeVariable> sessionVariableDictionary = new ConcurrentDictionary<string, RuntimeVariable>();
        /// <summary>
        /// Batch of the current scan run; new documents get it unless they are being reprocessed.
        /// </summary>
        private string batchID;
        private BaseProcessingRuntime processingPipe;
        /// <summary>
        /// Head of the pipeline; every page and document is posted here, and completing it is what
        /// ends a run.
        /// </summary>
        private BufferBlock<RuntimeItem> itemBuffer;
        /// <summary>
        /// Tail of the pipeline; created per run and bound to that run's configuration and update
        /// flag.
        /// </summary>
        private ActionBlock<RuntimeDocument> documentComplete;
        private int pagesProcessed;
        private int documentsCreated;
        private Stopwatch processingStopwatch;
        private ServiceState serviceState;
        /// <summary>
        /// Scanned items held while paused, in arrival order, until Stop flushes or deletes them.
        /// </summary>
        private Queue<BatchItem> pausedScannedItems;
        /// <summary>
        /// Finished documents held while paused, each with the configuration needed to finish it
        /// later.
        /// </summary>
        private Queue<KeyValuePair<Document, ConfigurationData>> pausedCompletedDocuments;
        /// <summary>
        /// Set when a scan run publishes ProcessingStartedEvent, so that exactly one matching
        /// completed event is sent even if the run ends without draining the pipeline.
        /// </summary>
        private bool issuedProcessingStartedEvent;
        /// <summary>
        /// Zero means unlimited; a demo license caps submissions at 500.
        /// </summary>
        private readonly int demoLimit;
        /// <summary>
        /// Counts submissions against the demo cap; it only grows.
        /// </summary>
        private int demoPageCounter;

        public ProcessingService(IEventAggregator aggregator, IBatchService batchManager, IDocumentValidationService documentValidationService, IDocumentProcessingService documentProcessingService, IApplicationManagementService appManager, IStorageService storageService, IAccountService accountService, ILocalDocumentService localDocumentService, ILicenseService licenseService)
        {
            this.eventAggregator = aggregator;
            this.batchManager = batchManager;
            this.appManager = appManager;
            this.documentProcessingService = documentProcessingService;
            this.storageService = storageService;
            this.accountService = accountService;
            this.documentValidationService = documentValidationService;
            this.localDocumentService = localDocumentService;
            this.serviceState = ServiceState.None;
            this.processingStopwatch = new Stopwatch();
            this.pausedScannedItems = new Queue<BatchItem>();
            this.pausedCompletedDocuments = new Queue<KeyValuePair<Document, ConfigurationData>>();

            // Resolved once here, so a license change is not seen by an existing instance.
            demoLimit = licenseService.GetApplicationLicense().IsDemoLicense ? 500 : 0;

            // event handlers

            this.eventAggregator.GetEvent<DocumentScannedEvent>().Subscribe(OnDocumentScanned);
            // Handlers only act once a configuration is loaded by OnScanningStarted, since they
            // post into itemBuffer.
            this.eventAggregator.GetEvent<PageScannedEvent>().Subscribe(OnPageScanned);
            this.eventAggregator.GetEvent<ScanningStartedEvent>().Subscribe(OnScanningStarted);
            this.eventAggregator.GetEvent<ScanningStoppedEvent>().Subscribe(OnScanningStopped);
        }

        /// <summary>
        /// None is the state before the first scan; the first ScanningStartedEvent promotes it to
        /// Started.
        /// </summary>
        private enum ServiceState
        {
            None,
            Started,
            Paused,
            Stopped
        }

        /// <summary>
        /// Returns the speed of the processing service in pages per minute.
        /// </summary>
        /// <returns>The speed of the processing service in pages per minute.</returns>
        public int GetProcessingSpeed()
        {
            int speed = 0;

            if (this.processingStopwatch != null)
            {
                if (this.processingStopwatch.Elapsed.TotalMinutes > 0.0)
                {
                    // Pages per elapsed minute, truncated; for example 30 pages in 1.5 minutes
                    // gives 20.
                    speed = (int)(this.pagesProcessed / this.processingStopwatch.Elapsed.TotalMinutes);
                }
            }

            // Zero elapsed time leaves speed at 0 rather than dividing by zero.
            return speed >= 0 ? speed : 0;
        }

        /// <summary>
        /// Returns the number of pages that have been processed by the processing service.
        /// </summary>
        /// <returns>The number of pages processed.</returns>
        public int GetProcessedPages()
        {
            return this.pagesProcessed;
        }

        /// <summary>
        /// Returns the number of documents that have been processed by the processing service.
        /// </summary>
        /// <returns>The number of documents processed.</returns>
        public int GetProcessedDocuments()
        {
            return this.documentsCreated;
        }

        /// <summary>
        /// Loads the given configurations and initiates the processing pipeline.
        /// </summary>
        /// <param name="configurations">The configurations to load. Can only be multiple DocumentClassConfigurations or a single SessionConfiguration.</param>
        public void LoadConfiguration(IEnumerable<ConfigurationData> configurations)
        {
            try
            {
                // One configuration of either kind is used directly.
                if (configurations.Count() == 1)
                {
                    ConfigurationData configurationData = configurations.First();
                    InitiatePipeline(this.CreateRuntimeConfiguration(configurationData), configurationData);
                }
                else if (configurations.Count() == 0)
                {
                    // With no configuration a warning is shown, but processing still runs with a
                    // bare document class runtime so scanning is not blocked.
                    new ArgumentException(Resources.InvalidProcessConfiguration).DisplayUIException(null, null, NotificationSeverity.Warning);
                    InitiatePipeline(this.CreateRuntimeConfiguration(null), null);
                }
                else
                {
                    // A session cannot be merged with other configurations, so several
                    // configurations must all be document classes.
                    if (configurations.Any(c => c is SessionConfiguration))
                    {
                        throw new ArgumentException(Resources.InvalidProcessConfiguration);
                    }

                    // Several document classes are wrapped in a temporary session so one
                    // SessionRuntime can route among them; Local storage means its documents are
                    // not stored on creation.
                    SessionConfiguration config = new SessionConfiguration(null)
                    {
                        Name = "Temporary Multi-DocClass System Session",
                        StorageMethod = new StorageMethod
                        {
                            Type = StorageMethod.StorageType.Local,
                        }
                    };

                    foreach(DocumentClassConfiguration classConfig in configurations)
                    {
                        config.DocumentClasses.Add(classConfig);
                    }

                    // Every branch ends in InitiatePipeline, which replaces any previous pipeline.
                    InitiatePipeline(this.CreateRuntimeConfiguration(config), config);
                }
            }
            catch (Exception e)
            {
                // The helper decides whether the error is reported only or must propagate; rethrow
                // happens only when it returns true.
                if (e.HandleProcessingException())
                {
                    throw;
                }
            }
        }

        /// <summary>
        /// Reprocesses the given set of documents
        /// using the given document class configuration settings.
        /// </summary>
        /// <param name="config">The configuration to use for reprocessing the documents.</param>
        /// <param name="documents">The documents to reprocess.</param>
        public void ProcessDocuments(DocumentClassConfiguration config, IEnumerable<Document> documents)
        {
            try
            {
                // Published here directly; issuedProcessingStartedEvent is not set, so the finally
                // block in DocumentCompleted does not publish a second completed event for this
                // path.
                this.eventAggregator.GetEvent<ProcessingStartedEvent>().Publish(null);
                DocumentClassRuntime runtimeDocClass = this.CreateRuntimeConfiguration(config, true) as DocumentClassRuntime;
                InitiatePipeline(runtimeDocClass, config, true);

                foreach(Document doc in documents)
                {
                    // These tokens carry the original batch and document IDs through the runtime
                    // so DocumentCompleted can update the existing records instead of generating
                    // new IDs.
                    doc.Tokens["_BatchId_"] = doc.BatchID;
                    doc.Tokens["_UpdateId_"] = doc.ID;
                    AddDocument(doc, true, true, true);
                }

                // this marks the end of the block's lifecycle.
                this.itemBuffer.Complete();
            }
            catch (Exception e)
            {
                if (e.HandleProcessingException())
                {
                    throw;
                }
            }
        }

        /// <summary>
        /// Reprocesses the given page using the given document class configuration. 
        /// The extract tokens are stored in the page in-place.
        /// </summary>
        /// <param name="documentClassConfig">The configuration to use for extracting the tokens.</param>
        /// <param name="page">The page for extracting the tokens.</param>
        public void ProcessPage(DocumentClassConfiguration documentClassConfig, Page page)
        {
            try
            {
                // Runs without the Dataflow pipeline and without touching the statistics or state;
                // the page is updated in place.
                DocumentClassRuntime runtime = (DocumentClassRuntime)this.CreateRuntimeConfiguration(documentClassConfig);
                RuntimePage runtimePage = page.Convert();
                runtime.ProcessPageSynchronously(runtimePage);    

                // copy the updated text file and tokens from the runtime page into this page and add tokens.
                page.ImageFile = runtimePage.ImageFile;
                // File references are copied back because the runtime page may produce new files;
                // tokens are merged afterwards.
                page.TextFile = runtimePage.TextFile;
                page.LocationFile = runtimePage.LocationFile;
                page.AnnotationFile = runtimePage.AnnotationFile;
                page.AddTokens(runtimePage.GetTokens(), true);
            }
            catch (Exception e)
            {
                if (e.HandleProcessingException())
                {
                    throw;
                }
            }
        }

        /// <summary>
        /// Start processing of the incoming objects.
        /// </summary>
        public void Start()
        {
            // Only changes the state flag; no pipeline is created here, that happens on
            // scanning-started.
            this.serviceState = ServiceState.Started;
        }

        /// <summary>
        /// Pauses processing of the incoming objects.
        /// </summary>
        public void Pause()
        {
            // From now on scan events and finished documents are queued rather than processed,
            // while items already in the pipeline keep running.
            this.serviceState = ServiceState.Paused;
        }

        /// <summary>
        /// Stops the processing service.
        /// </summary>
        public void Stop(bool discardQueuedItems)
        {
            if (this.itemBuffer != null)
            {
                // The previous state is needed because the state is set to Stopped before
                // flushing.
                ServiceState previousState = this.serviceState;
                this.serviceState = ServiceState.Stopped;
                // Only a paused service has queued work to resolve; stopping from None or Stopped
                // does nothing.
                if (previousState == ServiceState.Paused)
                {
                    if (discardQueuedItems)
                    {
                        // Discarding deletes the files of every queued item so nothing is left on
                        // disk.
                        foreach (BatchItem scannedItem in this.pausedScannedItems)
                        {
                            scannedItem.DeleteFiles();
                        }
                        foreach (KeyValuePair<Document, ConfigurationData> item in this.pausedCompletedDocuments)
                        {
                            item.Key.DeleteFiles();
                        }
                    }
                    else
                    {
                        // Finished documents are completed first, then scanned items are posted,
                        // all before the buffer is completed because a completed block declines
                        // new items.
                        foreach (KeyValuePair<Document, ConfigurationData> item in this.pausedCompletedDocuments)
                        {
                            this.FinishCompletedDocument(item.Key, item.Value, false);
                        }
                        foreach (BatchItem item in this.pausedScannedItems)
                        {
                            this.AddBatchItem(item);
                        }
                    }
                    this.pausedScannedItems.Clear();
                    this.pausedCompletedDocuments.Clear();
                    // Completing the buffer starts the completion cascade that ends with
                    // ProcessingCompletedEvent.
                    this.itemBuffer.Complete();
                }
                else if (previousState == ServiceState.Started && this.itemBuffer != null)
                {
                    // this will complete after the last batch item is processed and the completed document is retrieved
                    this.itemBuffer.Complete();
                }
            }
        }

        /// <summary>
        /// Builds buffer to runtime to action block. The links do not propagate completion, so each
        /// stage is completed explicitly by the continuations below, one after the other.
        /// </summary>
        private void InitiatePipeline(BaseProcessingRuntime processingRuntime, ConfigurationData config, bool isUpdate = false)
        {
            // Create the objects of the processing pipeline
            this.itemBuffer = new BufferBlock<RuntimeItem>();
            // The lambda captures config and isUpdate, so documents from this run are finished
            // with this run's settings even if a new pipeline replaces the fields.
            this.documentComplete = new ActionBlock<RuntimeDocument>(runtimeDocument =>
            {
                this.DocumentCompleted(runtimeDocument, config, isUpdate);
            });

            // Set up the processing pipeline
            this.processingPipe = processingRuntime;
            this.processingPipe.ExceptionOccurred += this.processingPipe_ExceptionOccurred;
            this.processingPipe.VariablesUpdated += this.processingPipe_VariablesUpdated;

            // Everything posted to itemBuffer flows into the runtime's entry block.
            this.itemBuffer.LinkTo(this.processingPipe.Start);
            // When the buffer finishes, the runtime is told to complete so its End block can
            // drain.
            this.itemBuffer.Completion.ContinueWith((c) =>
            {
                if (this.processingPipe != null)
                {
                    this.processingPipe.Complete();
                }
            });
            this.processingPipe.End.LinkTo(this.documentComplete);
            // Only after the runtime's last output is emitted is the action block completed, so no
            // finished document is lost.
            this.processingPipe.End.Completion.ContinueWith(c =>
            {
                // this marks the end of the lifecycle of the document complete
                this.documentComplete.Complete();
            });
            // Fires once every document has been handled by DocumentCompleted; stops the clock and
            // reports the run's totals.
            this.documentComplete.Completion.ContinueWith(c =>
            {
                this.processingStopwatch.Stop();

                this.eventAggregator.GetEvent<ProcessingCompletedEvent>().Publish(new ProcessingCompletedEventArgs(this.pagesProcessed, this.documentsCreated, this.GetProcessingSpeed()));

                //save session variables
                if (config is SessionConfiguration)
                {
                    // Session variables are saved only for session runs, including the temporary
                    // multi-class session.
                    SessionConfiguration sessionConfig = config as SessionConfiguration;
                    this.SaveSessionVariables(sessionConfig);
                }
            });
        }

        /// <summary>
        /// A null config gives a plain document class runtime writing to the batch output
        /// directory; a non-document-class config is treated as a session and carries the session's
        /// ContextID.
        /// </summary>
        private BaseProcessingRuntime CreateRuntimeConfiguration(ConfigurationData config, bool isSingleDocumentProcessing = false)
        {
            BaseProcessingRuntime runtime;

            if (config == null)
            {
                runtime = new DocumentClassRuntime(batchManager.OutputDirectory);
            }
            else if (config is DocumentClassConfiguration)
            {
                runtime = new DocumentClassRuntime(config.Convert(this.batchManager.OutputDirectory, isSingleDocumentProcessing: isSingleDocumentProcessing) as DocumentClassRuntimeConfiguration);
            }
            else
            {
                SessionConfiguration sessionConfiguration = config as SessionConfiguration;
                runtime = new SessionRuntime(config.Convert(this.batchManager.OutputDirectory) as SessionRuntimeConfiguration, sessionConfiguration.ContextID);
            }

            // Both counters are attached to every runtime this method creates, including
            // ProcessPage's.
            runtime.DocumentCreated += runtime_DocumentCreated;
            runtime.PageProcessed += runtime_PageProcessed;

            return runtime;
        }

        private void runtime_PageProcessed(object sender, PageProcessedEventArgs e)
        {
            // Summed over a run and reset only by StartStats.
            pagesProcessed++;
        }

        private void runtime_DocumentCreated(object sender, Runtime.Tasks.DocumentCreatedEventArgs e)
        {
            documentsCreated++;
        }

        /// <summary>
        /// Called when scanning starts so each scan run's totals and speed begin from zero.
        /// </summary>
        private void StartStats()
        {
            this.pagesProcessed = 0;
            this.documentsCreated = 0;
            this.processingStopwatch.Restart();
        }

        private void AddDocument(Document document, bool sendPagesSeparately = false, bool stripFields = false, bool isReprocess = false)
        {
            // Each call counts one submission; with the limit of 500, the 501st and later calls
            // show an error and drop the document.
            if (this.demoLimit > 0)
            {
                if(++this.demoPageCounter > this.demoLimit)
                {
                    new Exception(Resources.DemoLimitReached).DisplayUIException("DemoLimiit", null, NotificationSeverity.Error);
                    return;
                }
            }

            // stripFields drops existing field values and isReprocess marks it as a reprocess when
            // converting.
            RuntimeDocument runtimeDocument = document.Convert(ignoreFields: stripFields, isReprocess: isReprocess);

            if (sendPagesSeparately)
            {
                // send the document object separately so document level operations can be performed on its own tokens
                this.itemBuffer.SendAsync(runtimeDocument);

                // Pages follow their document in order; the posts are not awaited.
                foreach (RuntimePage runtimePage in runtimeDocument.Pages)
                {
                    this.itemBuffer.SendAsync(runtimePage);
                }
            }
            else
            {
                // The whole document, pages included, travels as one item.
                this.itemBuffer.SendAsync(runtimeDocument);
            }
        }

        /// <summary>
        /// Counts against the demo cap before dispatch; a Document then goes through AddDocument,
        /// which counts again.
        /// </summary>
        private void AddBatchItem(BatchItem item)
        {
            if (this.demoLimit > 0)
            {
                if (++this.demoPageCounter > this.demoLimit)
                {
                    new Exception(Resources.DemoLimitReached).DisplayUIException("DemoLimiit", null, NotificationSeverity.Error);
                    return;
                }
            }

            try
            {
                // Documents go as a single item; pages are converted and posted alone; any other
                // item type is ignored.
                if (item is Document)
                {
                    this.AddDocument(item as Document);
                }
                else if (item is Page)
                {
                    // Posted without awaiting; the unbounded buffer accepts it unless already
                    // completed.
                    this.itemBuffer.SendAsync((item as Page).Convert());
                }
            }
            catch (Exception e)
            {
                if (e.HandleProcessingException())
                {
                    throw;
                }
            }
        }

        /// <summary>
        /// Turns a runtime document into a Document with its ID, batch and count, then either holds
        /// it while paused or finishes it at once.
        /// </summary>
        private void DocumentCompleted(RuntimeDocument document, ConfigurationData config, bool isUpdate)
        {
            try
            {
                // A null result from the runtime is skipped, but the finally block still runs.
                if (document != null)
                {
                    bool useFirstTokenForFields = false;
                    DocumentClassConfiguration docClassConfig = this.GetDocumentClassConfiguration(config, document.DocumentClass);

                    if (docClassConfig != null)
                    {
                        useFirstTokenForFields = docClassConfig.UseFirstTokenForFields;
                    }

                    // Reprocessed documents reuse the IDs stored as tokens by ProcessDocuments;
                    // new ones get a fresh ID and the current scan batch.
                    string batchItemID = isUpdate ? document.GetToken("_UpdateId_") as string : this.batchManager.GenerateBatchItemID();
                    string batchID = isUpdate ? document.GetToken("_BatchId_") as string : this.batchID;

                    try
                    {
                        // Counting applies only to session runs whose matched document class has
                        // UsesCount set.
                        if (config is SessionConfiguration
                            && docClassConfig != null && docClassConfig.UsesCount)
                        {
                            SessionConfiguration sessConf = config as SessionConfiguration;
                            SessionVariable countVar = sessConf.SessionVariables.FirstOrDefault(v => v.Name == Resources.CountToken);
                            RuntimeVariable runtimeVar = null;
                            if (countVar != null)
                            {
                                // The document receives the current value and the stored value is
                                // advanced; for example "7" gives the document 7 and leaves "8"
                                // for the next one.
                                document.SetToken(Resources.CountToken, countVar.Value);
                                int count = int.Parse(countVar.Value, CultureInfo.InvariantCulture);
                                count++;
                                countVar.Value = count.ToString(CultureInfo.InvariantCulture);
                                runtimeVar = new RuntimeVariable(Resources.CountToken, countVar.Value, docClassConfig.Name);
                            }
                            else
                            {
                                // With no count variable yet, this document is 1 and the variable
                                // is created at 2.
                                document.SetToken(Resources.CountToken, "1");

                                sessConf.SessionVariables.Add(new SessionVariable(Resources.CountToken, "2", docClassConfig.Name));
                                runtimeVar = new RuntimeVariable(Resources.CountToken, "2", docClassConfig.Name);
                            }

                            // Routed through the variables handler so the new count lands in
                            // sessionVariableDictionary and is saved when the run completes.
                            this.processingPipe_VariablesUpdated(this, new RuntimeVariables(sessConf.ContextID, new List<RuntimeVariable> { runtimeVar }));
                        }
                    }
                    catch (Exception ex)
                    {
                        // A bad count value is reported but does not stop the document from being
                        // finished.
                        ex.HandleProcessingException();
                    }


                    // The matched class configuration, which may be null, is passed in along with
                    // the field-token setting.
                    Document doc = document.Convert(batchID, useFirstTokenForFields, docClassConfig != null ? docClassConfig : null);

                    if (!string.IsNullOrEmpty(batchItemID))
                    {
                        doc.ID = batchItemID;
                    }

                    // Paused documents are held with their configuration; Stop finishes them later
                    // as new documents.
                    if (this.serviceState == ServiceState.Paused)
                    {
                        this.pausedCompletedDocuments.Enqueue(new KeyValuePair<Document, ConfigurationData>(doc, config));
                    }
                    else
                    {
                        this.FinishCompletedDocument(doc, config, isUpdate);
                    }
                }
            }
            catch (Exception e)
            {
                e.HandleProcessingException();
            }
            finally
            {
                // For reprocessing, the completed event is sent at most once, guarded by
                // issuedProcessingStartedEvent.
                if (isUpdate)
                {
                    if (this.issuedProcessingStartedEvent)
                    {
                        this.issuedProcessingStartedEvent = false;
                        this.eventAggregator.GetEvent<ProcessingCompletedEvent>().Publish(new ProcessingCompletedEventArgs(0, 0, 0));
                    }
                }
            }
        }

        /// <summary>
        /// A session is searched by class name; a single document class matches only if its own
        /// name equals a non-empty class name; otherwise null.
        /// </summary>
        private DocumentClassConfiguration GetDocumentClassConfiguration(ConfigurationData config, string documentClassName)
        {
            if (config is SessionConfiguration)
            {
                // First match wins if several classes share a name.
                return (config as SessionConfiguration).DocumentClasses.FirstOrDefault<DocumentClassConfiguration>(d => d.Name == documentClassName);
            }
            else if (!string.IsNullOrEmpty(documentClassName) && config.Name == documentClassName)
            {
                // Returns null when config is a different configuration type with the matching
                // name.
                return config as DocumentClassConfiguration;
            }

            return null;
        }

        /// <summary>
        /// With no class configuration, the validator is given null fields and null required
        /// fields.
        /// </summary>
        private void ValidateDocument(DocumentClassConfiguration documentClassConfig, Document document)
        {
            try
            {
                IEnumerable<FieldDefinition> fieldsInDoc = null;
                List<string> requiredFields = null;

                // Field definitions are converted lazily, when the validator enumerates them.
                if (documentClassConfig != null)
                {
                    fieldsInDoc = documentClassConfig.DocumentProperties.Fields.Select(f => f.Convert());
                    requiredFields = documentClassConfig.DocumentProperties.Template.RequiredFields;
                }

                documentValidationService.Validate(document, fieldsInDoc, requiredFields);
            }
            catch (Exception e)
            {
                e.HandleProcessingException();
            }
        }

        /// <summary>
        /// Sets review status, validates, then either hands the document to post-processing or
        /// publishes it as created or updated.
        /// </summary>
        private void FinishCompletedDocument(Document document, ConfigurationData config, bool isUpdate)
        {
            DocumentClassConfiguration documentClassConfig = config as DocumentClassConfiguration;

            if (documentClassConfig == null
                && !string.IsNullOrEmpty(document.DocumentClass))
            {
                // For a session, the document's class name picks the class configuration.
                documentClassConfig = (config as SessionConfiguration).DocumentClasses.Find(d => d.Name == document.DocumentClass);
            }

            // Only calculate the reviewer if this is a document class, not a session
            if (documentClassConfig != null)
            {
                // Documents without a class configuration keep their existing status.
                document.Status = this.GetReviewState(documentClassConfig);
            }

            ValidateDocument(documentClassConfig, document);

            // Post-processing before store takes over the document; it is not published as created
            // or updated here.
            if (documentClassConfig != null && documentClassConfig.HasPostProcesses && !documentClassConfig.RunPostProcessesAtStore)
            {
                documentProcessingService.AddToPostProcessingQueue(documentClassConfig, document);
                return;
            }

            if (isUpdate)
            {
                // Update docs that already exist (reprocessing)
                localDocumentService.UpdateDocument(document);
                eventAggregator.GetEvent<DocumentUpdatedEvent>().Publish(new DocumentUpdatedEventArgs(document, DocumentChanges.All, this, false));
            }
            else
            {
                // Save the session configuration to the document
                SessionConfiguration sessionConfiguration = config as SessionConfiguration;
                // Only session runs attach their configuration to the document.
                if ( sessionConfiguration != null)
                {
                    document.SessionConfiguration = sessionConfiguration.Configuration;
                }

                // Immediate storage is the only case that stores on creation; a single document
                // class never does.
                bool isStoreOnCreate = sessionConfiguration != null ? sessionConfiguration.StorageMethod.Type == StorageMethod.StorageType.Immediate : false;

                // Published before storing, so listeners see the document even if storing fails.
                eventAggregator.GetEvent<DocumentCreatedEvent>().Publish(new DocumentCreatedEventArgs(document, false));

                // decide whether to send it directly to storage
                if (isStoreOnCreate)
                {
                    this.storageService.Store(document);
                }
            }
        }

        /// <summary>
        /// Any failure in working out a reviewer falls back to ReadyForExport after reporting the
        /// error.
        /// </summary>
        private DocumentReviewState GetReviewState(DocumentClassConfiguration docClassConfig)
        {
            try
            {
                if (docClassConfig.RequiresReview)
                {
                    return ReviewerHelper.GetReviewState(docClassConfig.ReviewOptions, accountService);
                }
            }
            catch (Exception e)
            {
                e.HandleProcessingException();
            }

            // Reached when review is not required or the review lookup threw.
            return DocumentReviewState.ReadyForExport;
        }

        /// <summary>
        /// Writes the collected variables back to the session object and persists them under its
        /// ContextID.
        /// </summary>
        private void SaveSessionVariables(SessionConfiguration sessConfig)
        {
            try
            {
                string sessName = sessConfig.ContextID;
                // Without a ContextID nothing is saved.
                if (!string.IsNullOrEmpty(sessName))
                {
                    // All variables gathered in sessionVariableDictionary are saved under the
                    // session's ContextID.
                    IEnumerable<SessionVariable> sessionVariables = new RuntimeVariables(sessName, this.sessionVariableDictionary.Values).Convert();
                    sessConfig.UpdateSessionVariables(sessionVariables);
                    SessionConfiguration.SaveSessionVariables(sessionVariables, sessName);
                }
            }
            catch (Exception e)
            {
                e.HandleProcessingException();
            }
        }

        /// <summary>
        /// Handles the ExceptionOccurred event raised on the Runtime.
        /// </summary>
        /// <param name="sender">The sender of the event.</param>
        /// <param name="e">The data for the ExceptionOccurred event.</param>
        private void processingPipe_ExceptionOccurred(object sender, Exception e)
        {
            e.HandleProcessingException();
        }

        /// <summary>
        /// Handles the VariablesUpdated event raised on the Runtime.
        /// </summary>
        /// <param name="sender">The sender of the event.</param>
        /// <param name="variables">The data for the VariablesUpdated event.</param>
        private void processingPipe_VariablesUpdated(object sender, RuntimeVariables variables)
        {
            try
            {
                // Variables without a context are ignored.
                if (!string.IsNullOrEmpty(variables.ContextID))
                {
                    foreach (RuntimeVariable var in variables.Variables)
                    {
                        // Last value wins per variable name, regardless of which document class
                        // sent it.
                        this.sessionVariableDictionary.AddOrUpdate(var.Name, var, (k, v) => var);
                    }
                }
            }
            catch (Exception ex)
            {
                ex.HandleProcessingException();
            }
        }

        /// <summary>
        /// Handle the DocumentScannedEvent
        /// </summary>
        /// <param name="document"></param>
        private void OnDocumentScanned(Document document)
        {
            try
            {
                // Scan events act only when Started or Paused; in None or Stopped they are
                // dropped.
                if (this.serviceState == ServiceState.Started)
                {
                    //send start of lot separately because the datasource needs to be reinitialized.
                    bool sendPagesSeparately = !(this.processingPipe is SessionRuntime);
                    // A SessionRuntime gets the whole document; other runtimes get the document
                    // followed by its pages.
                    this.AddDocument(document, sendPagesSeparately);
                }
                else if (this.serviceState == ServiceState.Paused)
                {
                    // Queued as is, without counting against the demo cap until it is flushed.
                    this.pausedScannedItems.Enqueue(document);
                }
            }
            catch (Exception ex)
            {
                ex.HandleProcessingException();
            }
        }

        /// <summary>
        /// Handle the PageScannedEvent
        /// </summary>
        /// <param name="page"></param>
        private void OnPageScanned(Page page)
        {
            try
            {
                if (this.serviceState == ServiceState.Started)
                {
                    this.AddBatchItem(page);
                }
                else if (this.serviceState == ServiceState.Paused)
                {
                    this.pausedScannedItems.Enqueue(page);
                }
            }
            catch (Exception ex)
            {
                ex.HandleProcessingException();
            }
        }

        /// <summary>
        /// Handle the ScanningStartedEvent
        /// </summary>
        private void OnScanningStarted(string batchID)
        {
            // The first scan starts the service on its own; a Paused or Stopped service is not
            // changed.
            if (this.serviceState == ServiceState.None)
            {
                this.serviceState = ServiceState.Started;
            }

            // only start if not already paused.
            if (this.serviceState == ServiceState.Started)
            {
                // A new pipeline, batch and statistics are set up only when Started; a paused
                // service keeps its queues and posts nothing.
                try
                {
                    // Loads whatever configuration the application currently has selected,
                    // replacing the previous pipeline.
                    this.LoadConfiguration(this.appManager.GetCurrentProcessingConfiguration());
                    this.eventAggregator.GetEvent<ProcessingStartedEvent>().Publish(null);
                    // Recorded so scanning-stopped knows a completed event is owed.
                    this.issuedProcessingStartedEvent = true;
                    this.batchID = batchID;

                    StartStats();
                }
                catch (Exception ex)
                {
                    ex.HandleProcessingException();
                }
            }
        }

        /// <summary>
        /// Handle the ScanningStoppedEvent.
        /// </summary>
        private void OnScanningStopped(object arg)
        {
            // The flag is captured and cleared first so at most one completed event follows this
            // start.
            bool raiseProcessingCompletedEvent = this.issuedProcessingStartedEvent;
            this.issuedProcessingStartedEvent = false;

            // When running, completing the buffer lets the pipeline drain and publish the real
            // totals itself.
            if (this.serviceState == ServiceState.Started)
            {
                try
                {
                    if (this.itemBuffer != null)
                    {
                        // Scan events arriving after this are declined by the completed buffer.
                        this.itemBuffer.Complete();
                    }
                }
                catch (Exception ex)
                {
                    ex.HandleProcessingException();
                }
            }
            else
            {
                //if service was stopped signal that processing completed.
                if (raiseProcessingCompletedEvent)
                {
                    // In any other state the pipeline will not report, so a completed event with
                    // zero totals is sent to match the earlier start.
                    this.eventAggregator.GetEvent<ProcessingCompletedEvent>().Publish(new ProcessingCompletedEventArgs(0, 0, 0));
                }
            }
        }
    }
}
