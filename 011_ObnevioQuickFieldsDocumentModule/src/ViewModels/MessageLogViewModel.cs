/*
 * Keeps a two-level log, batches holding document logs, in step with documents that arrive through
 * event-aggregator notifications, and drives filtering, automatic expansion and export of that
 * log. Every aggregator handler is subscribed on the UI thread; each finds its batch by BatchID
 * and then the document log, and adds, removes or refreshes entries. Scanning and bulk loading set
 * a shared suspended flag and suspend document-collection change events until the matching stop or
 * end event resumes them and refreshes summaries. Filter changes and processing completion both
 * rerun ApplyFilter, which marks hidden messages and expands entries that still show something.
 * Selection changes expand the matching entries, and RequestViewItem passes a chosen log entry on
 * to subscribers.
 */
using Obnevio.QuickFields.Interfaces;
using Obnevio.QuickFields.Models;
using Obnevio.QuickFields.ViewModels;
using Obnevio.QuickFields.Configuration;
using Obnevio.QuickFields.Events;
using Obnevio.QuickFields.ExceptionHandling;
using Microsoft.Practices.Prism.Commands;
using Microsoft.Practices.Prism.Mvvm;
using Microsoft.Practices.Prism.PubSubEvents;
using Microsoft.Practices.Prism.Regions;
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Linq;
using System.Windows;
using System.Windows.Input;
using Obnevio.QuickFields.Commands;
using System.Globalization;
using System.Threading.Tasks;
using System.Text;
using System.IO;

namespace Obnevio.QuickFields.DocumentModule.ViewModels
{
    public class MessageLogViewModel : BindableBase, IRegionMemberLifetime, INavigationAware
    {
        #region Fields

        private readonly IEventAggregator eventAggregator;
        private readonly IMessageLogService messageLogService;
        private readonly ILocalDocumentService documentService;
        private readonly IApplicationManagementService appManagementService;
        private readonly IFileDialogService dialogService;
        /// <summary>
        /// Backing field for BatchLogs; the setter raises a property change, so the view rebinds
        /// when a new collection is assigned.
        /// </summary>
        private ObservableCollectionEx<BatchLogViewModel> batchLogs;
        private MessageLogFilterViewModel messageFilter;
        /// <summary>
        /// True from a scanning or loading start event until the matching stop or end event;
        /// batches created meanwhile are suspended too, and no view request is raised for each new
        /// document.
        /// </summary>
        private bool areChangeEventsSuspended;
        private bool showFilter;
        private readonly IDocumentSelectionService selectionService;

        #endregion

        #region Construction

        /// <summary>
        /// Dependencies are stored before any subscription so that handlers can use them as soon as
        /// they fire.
        /// </summary>
        public MessageLogViewModel(IMessageLogService messageLogService, IEventAggregator eventAggregator, ILocalDocumentService documentService,
            IApplicationManagementService appManagementService, IFileDialogService dialogService, IDocumentSelectionService selectionService)
        {
            this.messageLogService = messageLogService;
            this.documentService = documentService;
            this.eventAggregator = eventAggregator;
            this.appManagementService = appManagementService;
            this.dialogService = dialogService;
            this.selectionService = selectionService;

            // Selection changes drive the automatic expand and collapse done in
            // OnSelectedDocumentsChanged.
            selectionService.DocumentSelectionChanged += SelectionService_DocumentSelectionChanged;

            // Create the filter.
            this.messageFilter = new MessageLogFilterViewModel();
            // Any filter change reruns ApplyFilter over every batch at once.
            this.messageFilter.FilterChanged += MessageFilter_FilterChanged;

            // Subscribe to events.
            this.eventAggregator.GetEvent<DocumentCreatedEvent>().Subscribe(d => HandleDocumentCreated(d.Document), ThreadOption.UIThread);
            // Created documents arrive wrapped in an event payload and are unwrapped above, while
            // loaded documents arrive directly, so both go through the same handler.
            this.eventAggregator.GetEvent<DocumentLoadedEvent>().Subscribe(HandleDocumentCreated, ThreadOption.UIThread);
            this.eventAggregator.GetEvent<DocumentRemovedEvent>().Subscribe(HandleDocumentRemoved, ThreadOption.UIThread);
            this.eventAggregator.GetEvent<DocumentStoredEvent>().Subscribe(HandleDocumentStored, ThreadOption.UIThread);
            this.eventAggregator.GetEvent<DocumentUpdatedEvent>().Subscribe(HandleDocumentUpdated, ThreadOption.UIThread);
            this.eventAggregator.GetEvent<ScanningStartedEvent>().Subscribe(HandleScanningStarted, ThreadOption.UIThread);
            this.eventAggregator.GetEvent<ScanningStoppedEvent>().Subscribe(HandleScanningStopped, ThreadOption.UIThread);
            this.eventAggregator.GetEvent<DocumentsLoadingStartEvent>().Subscribe(HandleDocumentsLoadingStart, ThreadOption.UIThread);
            this.eventAggregator.GetEvent<DocumentsLoadingEndEvent>().Subscribe(HandleDocumentsLoadingEnd, ThreadOption.UIThread);
            this.eventAggregator.GetEvent<ProcessingCompletedEvent>().Subscribe(HandleProcessingCompleted, ThreadOption.UIThread);
            // Closing or opening a workspace clears the log; see HandleWorkspaceClosed and
            // HandleWorkspaceOpened.
            this.eventAggregator.GetEvent<CloseApplicationConfigurationEvent>().Subscribe(HandleWorkspaceClosed, ThreadOption.UIThread);
            this.eventAggregator.GetEvent<OpenApplicationConfigurationEvent>().Subscribe(HandleWorkspaceOpened, ThreadOption.UIThread);

            // Initialize the commands.
            this.ExportCommand = new DelegateCommand(ExportMessages, () => this.BatchLogs != null && this.BatchLogs.Count > 0);
            // ExportCommand can run only while at least one batch exists;
            // BatchLogs_CollectionChanged asks for this check again whenever the collection
            // changes.
            this.ShowFilterCommand = new DelegateCommand(() =>
            {
                // Always make sure the filter is shown, even if it was actually collapsed.
                ShowFilter = true;
                // Ending at false means a later run starts from false, so its first assignment
                // raises a change to true unless the property was set in between; when it is
                // already true, only the change to false is raised.
                ShowFilter = false;
            });

            // Register commands with the gesture service.
            GestureService.Instance.RegisterContext("MessageLog", Resources.Category_MessageLog);
            // Both shortcuts, Ctrl+F and Ctrl+E, belong to the "MessageLog" context, which must be
            // registered first.
            GestureService.Instance.RegisterCommand("ShowFilter", "MessageLog", Resources.MessageLog_ShowFilter, Key.F, ModifierKeys.Control);
            GestureService.Instance.RegisterCommand("ExportMessages", "MessageLog", Resources.MessageLog_ExportMessages, Key.E, ModifierKeys.Control);

            // The handler is attached to this instance only; a collection assigned later through
            // the setter would not refresh ExportCommand.
            this.BatchLogs = new ObservableCollectionEx<BatchLogViewModel>();
            this.BatchLogs.CollectionChanged += BatchLogs_CollectionChanged;
        }

        #endregion

        #region Events

        /// <summary>
        /// Raised with a BatchLogViewModel or DocumentLogViewModel that the log wants shown; what
        /// happens then is up to the subscribers.
        /// </summary>
        public event EventHandler<object> RequestViewItem;

        #endregion

        #region Properties

        public DelegateCommand ExportCommand { get; private set; }
        public DelegateCommand ShowFilterCommand { get; private set; }

        public ObservableCollectionEx<BatchLogViewModel> BatchLogs
        {
            get { return this.batchLogs; }
            set { SetProperty(ref this.batchLogs, value); }
        }

        /// <summary>
        /// Created once in the constructor and never replaced, so the FilterChanged subscription
        /// stays valid for the life of this object.
        /// </summary>
        public MessageLogFilterViewModel MessageFilter
        {
            get { return this.messageFilter; }
        }

        public bool ShowFilter
        {
            get { return this.showFilter; }
            set { SetProperty(ref this.showFilter, value); }
        }

        /// <summary>
        /// Returning true keeps this view model in its region when the user navigates away, so the
        /// collected logs persist.
        /// </summary>
        public bool KeepAlive
        {
            get { return true; }
        }

        #endregion

        #region Methods

        #region INavigationAware Implementation

        public void OnNavigatedTo(NavigationContext context)
        {
        }

        /// <summary>
        /// Every navigation request reuses this existing instance instead of creating a new view.
        /// </summary>
        public bool IsNavigationTarget(NavigationContext context)
        {
            return true;
        }

        public void OnNavigatedFrom(NavigationContext context)
        {
        }

        #endregion

        private void SelectionService_DocumentSelectionChanged(object sender, DocumentSelectionEventArgs e)
        {
            OnSelectedDocumentsChanged(e.SelectedDocuments);
        }

        /// <summary>
        /// The first pass undoes expansions left by the previous selection, and the second pass
        /// expands the entries of the new selection and marks them so the next change can undo
        /// them; a null selection changes nothing, not even collapsing.
        /// </summary>
        private void OnSelectedDocumentsChanged(IEnumerable<Document> documents)
        {
            // No view request is raised when any document log reports InitiatedDocumentSelection.
            var expandDocument = !BatchLogs.Any(b => b.DocumentLogs.Any(d => d.InitiatedDocumentSelection));
            // A null selection counts as zero documents; only a count of exactly one can raise a
            // view request below.
            var count = documents?.Count() ?? 0;

            if (documents != null)
            {
                foreach (var batch in BatchLogs)
                {
                    // Every auto-expanded batch is collapsed, even one that still holds a selected
                    // document, because the second loop expands it again.
                    if (batch.WasAutoExpandedDueToSelection)
                    {
                        batch.IsShowingDocuments = false;
                        batch.WasAutoExpandedDueToSelection = false;
                    }

                    foreach (var document in batch.DocumentLogs)
                    {
                        if (document.WasAutoExpandedDueToSelection && !documents.Contains(document.Document))
                        {
                            document.IsShowingMessages = false;
                            document.WasAutoExpandedDueToSelection = false;
                        }
                    }
                }

                foreach (var document in documents)
                {
                    // Documents are matched by BatchID and then compared with ==, not by ID as in
                    // HandleDocumentUpdated.
                    var batch = BatchLogs.FirstOrDefault(b => b.BatchID == document.BatchID);

                    if (batch != null)
                    {
                        var documentLog = batch.DocumentLogs.FirstOrDefault(d => d.Document == document);

                        if (documentLog != null)
                        {
                            batch.IsShowingDocuments = true;
                            batch.WasAutoExpandedDueToSelection = true;
                            documentLog.IsShowingMessages = true;
                            documentLog.WasAutoExpandedDueToSelection = true;

                            // Example: selecting three documents expands all three entries but
                            // raises no request, while selecting one raises a request for its log.
                            if (expandDocument && count == 1)
                            {
                                OnRequestViewItem(documentLog);
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Documents whose BatchID is null or empty are ignored, and their batch log is created on
        /// the first document that names it, stamped with the current time.
        /// </summary>
        private void HandleDocumentCreated(Document document)
        {
            try
            {
                if (!string.IsNullOrEmpty(document.BatchID))
                {
                    var batchLog = BatchLogs.FirstOrDefault(b => b.BatchID == document.BatchID);
                    if (batchLog == null)
                    {
                        batchLog = new BatchLogViewModel(this.messageLogService, this.eventAggregator, document.BatchID, DateTime.Now);

                        // If change events are suspended, suspend them for this new log collection too.
                        if (areChangeEventsSuspended)
                        {
                            // Suspending the new batch as well lets the stop and end handlers,
                            // which resume every batch in BatchLogs, treat it like the others.
                            batchLog.DocumentLogs.SuspendCollectionChangedEvent();
                        }

                        this.BatchLogs.Add(batchLog);
                    }

                    // The document log receives the suspended flag and OnRequestViewItem as its
                    // callback, so it can raise view requests itself.
                    var documentLog = new DocumentLogViewModel(this.messageLogService, this.eventAggregator, this.selectionService, document, OnRequestViewItem, areChangeEventsSuspended);
                    documentLog.IsShowingMessages = true;
                    // Duplicates are not checked, so a document reported twice gets two entries.
                    batchLog.DocumentLogs.Add(documentLog);

                    // Skipped while suspended, so a scan or bulk load does not raise one view
                    // request per document.
                    if (!areChangeEventsSuspended)
                    {
                        OnRequestViewItem(documentLog);
                    }
                }
            }
            catch (Exception e)
            {
                // Any failure goes to the application's exception handling, so a bad event does
                // not break the subscription.
                e.HandleApplicationException();
            }
        }

        /// <summary>
        /// Documents that are not in the log are ignored; a batch whose last document leaves is
        /// removed from the list.
        /// </summary>
        private void HandleDocumentRemoved(Document document)
        {
            try
            {
                var batchLog = this.BatchLogs.FirstOrDefault(b => b.BatchID == document.BatchID);
                if (batchLog != null)
                {
                    var documentLog = batchLog.DocumentLogs.FirstOrDefault(d => d.Document == document);
                    if (documentLog != null)
                    {
                        batchLog.DocumentLogs.Remove(documentLog);

                        if (batchLog.DocumentLogs.Count == 0)
                        {
                            this.BatchLogs.Remove(batchLog);
                        }

                        batchLog.UpdateSummary();
                    }
                }
            }
            catch (Exception e)
            {
                e.HandleApplicationException();
            }
        }

        /// <summary>
        /// Same steps as HandleDocumentRemoved: a stored document leaves the log, and so does a
        /// batch left empty by it.
        /// </summary>
        private void HandleDocumentStored(Document document)
        {
            try
            {
                var batchLog = this.BatchLogs.FirstOrDefault(b => b.BatchID == document.BatchID);
                if (batchLog != null)
                {
                    var documentLog = batchLog.DocumentLogs.FirstOrDefault(d => d.Document == document);
                    if (documentLog != null)
                    {
                        batchLog.DocumentLogs.Remove(documentLog);

                        if (batchLog.DocumentLogs.Count == 0)
                        {
                            this.BatchLogs.Remove(batchLog);
                        }

                        batchLog.UpdateSummary();
                    }
                }
            }
            catch (Exception e)
            {
                e.HandleApplicationException();
            }
        }

        private void HandleDocumentUpdated(DocumentUpdatedEventArgs e)
        {
            try
            {
                // Only text, message or status changes matter here; updates carrying any other
                // flags are ignored.
                if (e.Changes.HasFlag(DocumentChanges.Text) || e.Changes.HasFlag(DocumentChanges.Messages) || e.Changes.HasFlag(DocumentChanges.Status))
                {
                    var batchLog = this.BatchLogs.FirstOrDefault(b => b.BatchID == e.Document.BatchID);
                    if (batchLog != null)
                    {
                        // Matched by ID rather than instance, since the update may carry a new
                        // Document object, which then replaces the old one.
                        var documentLog = batchLog.DocumentLogs.FirstOrDefault(d => d.Document.ID == e.Document.ID);
                        if (documentLog != null)
                        {
                            if (documentLog.Document != e.Document)
                            {
                                documentLog.ReplaceDocument(e.Document);
                            }

                            documentLog.UpdateSummary();
                        }

                        // The batch summary is refreshed even when no document log matched.
                        batchLog.UpdateSummary();
                    }
                }
            }
            catch (Exception ex)
            {
                ex.HandleApplicationException();
            }
        }

        /// <summary>
        /// Sets the flag, suspends and collapses every existing batch, and then adds a batch for
        /// the ID passed as the event payload.
        /// </summary>
        private void HandleScanningStarted(object data)
        {
            try
            {
                this.areChangeEventsSuspended = true;

                // Suspend the collections of documents.
                foreach (var batchLog in this.BatchLogs)
                {
                    batchLog.DocumentLogs.SuspendCollectionChangedEvent();
                }

                // Collapse all.
                foreach (var batchLog in this.BatchLogs)
                {
                    batchLog.IsShowingDocuments = false;
                    foreach (var documentLog in batchLog.DocumentLogs)
                    {
                        documentLog.IsShowingMessages = false;
                    }
                }

                // Add the new batch.
                if (data is string batchID)
                {
                    var batch = new BatchLogViewModel(this.messageLogService, this.eventAggregator, batchID, DateTime.Now);
                    this.BatchLogs.Add(batch);

                    // BeginInvoke queues the request on the dispatcher so it runs after this
                    // handler returns rather than within it.
                    Application.Current.Dispatcher.BeginInvoke(new Action(() => this.OnRequestViewItem(batch)));
                }
            }
            catch (Exception e)
            {
                e.HandleApplicationException();
            }
        }

        /// <summary>
        /// Clears the flag and resumes change events on every batch, then refreshes each summary so
        /// counts gathered during the scan appear.
        /// </summary>
        private void HandleScanningStopped(object data)
        {
            this.areChangeEventsSuspended = false;

            foreach (var batch in BatchLogs)
            {
                batch.DocumentLogs.ResumeCollectionChangedEvent(true);
                batch.UpdateSummary();
            }
        }

        /// <summary>
        /// Same suspension as a scan start, but nothing is collapsed and no batch is added.
        /// </summary>
        private void HandleDocumentsLoadingStart(object data)
        {
            this.areChangeEventsSuspended = true;

            foreach (var batch in BatchLogs)
            {
                batch.DocumentLogs.SuspendCollectionChangedEvent();
            }
        }

        /// <summary>
        /// Mirrors HandleScanningStopped: resumes every batch and refreshes its summary.
        /// </summary>
        private void HandleDocumentsLoadingEnd(object data)
        {
            this.areChangeEventsSuspended = false;

            foreach (var batch in BatchLogs)
            {
                batch.DocumentLogs.ResumeCollectionChangedEvent(true);
                batch.UpdateSummary();
            }
        }

        /// <summary>
        /// ApplyFilter only looks at message lists that finished loading, so rerunning it after
        /// processing covers messages that arrived since the last filter pass.
        /// </summary>
        private void HandleProcessingCompleted(ProcessingCompletedEventArgs e)
        {
            ApplyFilter();
        }

        private void HandleWorkspaceClosed(WorkspaceConfiguration e)
        {
            this.BatchLogs.Clear();
            this.MessageFilter.ResetAllFiltersCommand.Execute();
        }

        private void HandleWorkspaceOpened(OpenApplicationConfigurationEventArgs e)
        {
            // A Save As leaves the current log and filters in place, while any other workspace
            // open clears both.
            if (!e.IsSaveAs)
            {
                this.BatchLogs.Clear();
                this.MessageFilter.ResetAllFiltersCommand.Execute();
            }
        }

        /// <summary>
        /// Does nothing when nobody subscribes to RequestViewItem.
        /// </summary>
        private void OnRequestViewItem(object itemToView)
        {
            if (this.RequestViewItem != null)
            {
                this.RequestViewItem(this, itemToView);
            }
        }

        /// <summary>
        /// Iterates through the batches and applies the filter to each message they contain.
        /// </summary>
        private void ApplyFilter()
        {
            try
            {
                foreach (var batch in this.BatchLogs)
                {
                    var allDocumentsInBatch = true;
                    foreach (var document in batch.DocumentLogs)
                    {
                        // Starts true and is ANDed with each message's IsFiltered, so it ends true
                        // only when every message in the document is hidden. Example: with only
                        // ShowErrors on, an error and an info message give false, because the
                        // error stays visible.
                        var allMessagesSatisfyFilter = true;

                        // Messages whose loading has not finished or failed are handled like an
                        // empty message list.
                        if (document.Messages != null
                            && document.Messages.IsSuccessfullyCompleted
                            && document.Messages.Result.Count > 0)
                        {
                            foreach (var message in document.Messages.Result)
                            {
                                // Without filters every message is visible and the document never
                                // counts as fully hidden.
                                if (this.MessageFilter.NoFiltersApplied)
                                {
                                    message.IsFiltered = false;
                                    allMessagesSatisfyFilter = false;
                                }
                                else
                                {
                                    message.IsFiltered = !SatisfiesFilter(batch, document, message);

                                    allMessagesSatisfyFilter &= message.IsFiltered;
                                }
                            }
                        }
                        else
                        {
                            // This document has no log messages...
                            // Only filter the document out if filters are applied, otherwise leave all non-log-message docs alone.
                            if (this.MessageFilter.NoFiltersApplied)
                            {
                                allMessagesSatisfyFilter = false;
                            }
                        }

                        document.AreAllMessagesFiltered = allMessagesSatisfyFilter;

                        // Only expansions made by the filter are undone; entries the user expanded
                        // stay open.
                        if (this.MessageFilter.NoFiltersApplied)
                        {
                            if (document.WasAutoExpandedDueToFilter)
                            {
                                document.IsShowingMessages = false;
                                document.WasAutoExpandedDueToFilter = false;
                            }
                        }
                        else if (!document.AreAllMessagesFiltered && !document.IsShowingMessages)
                        {
                            document.IsShowingMessages = true;
                            document.WasAutoExpandedDueToFilter = true;
                        }

                        // Accumulate this for the batch later.
                        allDocumentsInBatch &= document.AreAllMessagesFiltered;
                    }

                    batch.AreAllDocumentsFiltered = allDocumentsInBatch;

                    // Same expand and collapse rules as for documents, one level up.
                    if (this.MessageFilter.NoFiltersApplied)
                    {
                        if (batch.WasAutoExpandedDueToFilter)
                        {
                            batch.IsShowingDocuments = false;
                            batch.WasAutoExpandedDueToFilter = false;
                        }
                    }
                    else if (!batch.AreAllDocumentsFiltered && !batch.IsShowingDocuments)
                    {
                        batch.IsShowingDocuments = true;
                        batch.WasAutoExpandedDueToFilter = true;
                    }
                }
            }
            catch (Exception e)
            {
                e.HandleApplicationException();
            }
        }

        /// <summary>
        /// Checks whether a log message satisfies the current filter.
        /// </summary>
        /// <param name="document">The <seealso cref="DocumentLogViewModel"/> containing the message.</param>
        /// <param name="message">The <seealso cref="LogMessageViewModel"/> to evaluate.</param>
        /// <returns>True if the log message satisfies the current filter; otherwise, false.</returns>
        private bool SatisfiesFilter(BatchLogViewModel batch, DocumentLogViewModel document, LogMessageViewModel message)
        {
            // Each severity is checked against its own switch; messages of any other severity pass
            // this stage.
            if (message.Severity == LogMessageSeverity.Error && !this.MessageFilter.ShowErrors)
            {
                return false;
            }

            if (message.Severity == LogMessageSeverity.Warning && !this.MessageFilter.ShowWarnings)
            {
                return false;
            }

            if (message.Severity == LogMessageSeverity.Information && !this.MessageFilter.ShowInfos)
            {
                return false;
            }

            // The search text is lowered with the current culture and must appear in either the
            // message or its page-number text. Example: searching "12" matches a message on a page
            // shown as "12" even if its text lacks the digits.
            if (!string.IsNullOrEmpty(this.MessageFilter.SearchText))
            {
                var text = this.MessageFilter.SearchText.ToLower();

                if (!message.Message.ToLower().Contains(text) && !message.PageNumberText.ToLower().Contains(text))
                {
                    return false;
                }
            }

            return true;
        }

        private void MessageFilter_FilterChanged(object sender, EventArgs e)
        {
            ApplyFilter();
        }

        /// <summary>
        /// Exports the visible log messages to a file.
        /// </summary>
        private void ExportMessages()
        {
            // The export folder sits under the process working directory, and failing to create it
            // shows an error and cancels the export.
            string qfSubFolder = Path.Combine(Environment.CurrentDirectory, Resources.MessageLog_Export_SubFolder);

            try
            {
                // Create a subfolder under QuickFields for logs.
                if (!Directory.Exists(qfSubFolder))
                {
                    Directory.CreateDirectory(qfSubFolder);
                }
            }
            catch (Exception e)
            {
                new Exception(string.Format(Resources.Error_FailedToCreateDirectory, qfSubFolder), e).DisplayUIException();
                return;
            }

            var config = this.appManagementService.GetCurrentApplicationConfiguration();
            // The timestamp uses dots instead of colons, which are not allowed in Windows file
            // names.
            var suggestedFileName = config.Name + " " + DateTime.Now.ToString("yyyy-MM-dd HH.mm.ss");
            string filePath = this.dialogService.SaveFile(
                Resources.MessageLog_Export_Title,
                qfSubFolder,
                suggestedFileName,
                ".log",
                Resources.MessageLog_Export_FileFilter,
                1);

            // If the user cancels the dialog...
            if (string.IsNullOrEmpty(filePath))
            {
                return;
            }

            try
            {
                var messages = new StringBuilder();
                // The header date follows the current culture's short date and short time
                // patterns.
                var dateFormat = CultureInfo.CurrentCulture.DateTimeFormat.ShortDatePattern + " " + CultureInfo.CurrentCulture.DateTimeFormat.ShortTimePattern;
                messages.AppendFormat(Resources.MessageLog_Export_Header, config.Name, DateTime.Now.ToString(dateFormat));
                messages.AppendLine();
                messages.AppendLine();
                foreach (var batch in this.BatchLogs)
                {
                    // Batches whose documents are all filtered out are left out; an empty batch
                    // counts as filtered out.
                    if (!batch.AreAllDocumentsFiltered)
                    {
                        messages.Append(batch.GetExportSummary());
                    }
                }

                // The text is built on the UI thread, and only the write runs on a pool thread;
                // write failures are reported from there, and the outer catch never sees them.
                Task.Run(() =>
                {
                    try
                    {
                        // Encoding.Unicode writes the file as UTF-16 little-endian.
                        File.WriteAllText(filePath, messages.ToString(), Encoding.Unicode);
                    }
                    catch (Exception e)
                    {
                        new Exception(string.Format(Resources.Error_FailedToExportMessages, filePath), e).DisplayUIException();
                    }
                });
            }
            catch (Exception e)
            {
                e.HandleApplicationException();
            }
        }

        /// <summary>
        /// Adding, removing or clearing batches rechecks whether ExportCommand can run.
        /// </summary>
        private void BatchLogs_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            this.ExportCommand.RaiseCanExecuteChanged();
        }

        #endregion
    }
}
