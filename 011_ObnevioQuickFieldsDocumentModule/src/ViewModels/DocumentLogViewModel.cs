/*
 * Keeps a view model of the log messages for one document, for a message log view: it loads them
 * from the message log service on a thread-pool task, wraps that task in a BindableTask the view
 * binds to, and derives counts, a summary line and export text from the loaded result. Live
 * messages come in through the event aggregator on the UI thread and are appended to the loaded
 * collection. A documents-loading start/end pair of events pauses that subscription and then
 * reloads the whole list. Loading can be deferred until the view first shows the messages.
 */
using Obnevio.QuickFields.Events;
using Microsoft.Practices.Prism.Commands;
using Microsoft.Practices.Prism.Mvvm;
using Microsoft.Practices.Prism.PubSubEvents;
using Obnevio.QuickFields.Interfaces;
using Obnevio.QuickFields.Models;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Threading.Tasks;
using System.Windows;
using Obnevio.QuickFields.ViewModels;
using Obnevio.QuickFields.ExceptionHandling;

namespace Obnevio.QuickFields.DocumentModule.ViewModels
{
    public class DocumentLogViewModel : BindableBase
    {
        /// <summary>
        /// With delayLoad true, Messages stays null and nothing is loaded or subscribed for live
        /// messages until IsShowingMessages is first set or a documents-loading end event arrives.
        /// The loading start/end subscriptions are made in both cases.
        /// </summary>
        public DocumentLogViewModel(IMessageLogService messageLogService, IEventAggregator eventAggregator, IDocumentSelectionService selectionService, Document document, Action<object> requestViewItemCallback, bool delayLoad = false)
        {
            this.messageLogService = messageLogService;
            this.eventAggregator = eventAggregator;
            this.selectionService = selectionService;
            this.document = document;
            this.requestViewItemCallback = requestViewItemCallback;

            if (!delayLoad)
            {
                eventAggregator.GetEvent<LogMessageEvent>().Subscribe(HandleLogMessageEvent, ThreadOption.UIThread);

                Task<ObservableCollectionEx<LogMessageViewModel>> task = Task.Run(() =>
                {
                    return this.LoadMessagesAsync();
                });
                Messages = new BindableTask<ObservableCollectionEx<LogMessageViewModel>>(task);
                Messages.PropertyChanged += Messages_PropertyChanged;
            }

            eventAggregator.GetEvent<DocumentsLoadingStartEvent>().Subscribe(HandleDocumentsLoadingStart, ThreadOption.UIThread);
            eventAggregator.GetEvent<DocumentsLoadingEndEvent>().Subscribe(HandleDocumentsLoadingEnd, ThreadOption.UIThread);

            CopyDocumentMessagesCommand = new DelegateCommand(CopyDocumentMessagesToClipboard);
            // The flag is true only for the duration of the synchronous SelectDocuments call, so
            // code reacting to that selection can check InitiatedDocumentSelection to see that
            // this view model started it.
            SelectDocumentCommand = new DelegateCommand(() =>
            {
                InitiatedDocumentSelection = true;
                this.selectionService.SelectDocuments(new Document[] { this.document }, "MessageLog");
                InitiatedDocumentSelection = false;
            });
        }

        public DelegateCommand CopyDocumentMessagesCommand { get; private set; }

        public DelegateCommand SelectDocumentCommand { get; private set; }

        private readonly IEventAggregator eventAggregator;

        private readonly IMessageLogService messageLogService;

        private readonly IDocumentSelectionService selectionService;

        private Document document;

        /// <summary>
        /// Invoked with either this view model or a new LogMessageViewModel, asking the view to
        /// bring that item into view.
        /// </summary>
        private Action<object> requestViewItemCallback;

        public Document Document => document;

        public bool InitiatedDocumentSelection { get; private set; }

        public string Summary
        {
            get
            {
                // Picks one of four formats, e.g. 2 errors and 0 warnings gives Summary_Errors
                // with the name and 2, while 0 of both gives just the name. A blank or whitespace
                // name falls back to Resources.Document_BlankName.
                string name = string.IsNullOrWhiteSpace(document.Name) ? Resources.Document_BlankName : document.Name;

                if (ErrorCount > 0)
                {
                    if (WarningCount > 0)
                    {
                        return string.Format(Resources.Summary_WarningsErrors, name, ErrorCount, WarningCount);
                    }
                    else
                    {
                        return string.Format(Resources.Summary_Errors, name, ErrorCount);
                    }
                }
                else if (WarningCount > 0)
                {
                    return string.Format(Resources.Summary_Warnings, name, WarningCount);
                }
                else
                {
                    return name;
                }
            }
        }

        public int ErrorCount
        {
            get
            {
                // Counts are 0 while no load has been started, while it is still running, or if it
                // faulted, and each access recounts the whole collection. Filtered messages are
                // included.
                if (messages == null || !messages.IsSuccessfullyCompleted)
                    return 0;

                return messages.Result.Where(msg => msg.Severity == LogMessageSeverity.Error).Count();
            }
        }

        public int WarningCount
        {
            get
            {
                if (messages == null || !messages.IsSuccessfullyCompleted)
                    return 0;

                return messages.Result.Where(msg => msg.Severity == LogMessageSeverity.Warning).Count();
            }
        }

        public int InfoCount
        {
            get
            {
                if (messages == null || !messages.IsSuccessfullyCompleted)
                    return 0;

                return messages.Result.Where(msg => msg.Severity == LogMessageSeverity.Info).Count();
            }
        }

        private bool isShowingMessages;

        public bool IsShowingMessages
        {
            get { return isShowingMessages; }
            // The first time this is set, whether to true or false, it starts the deferred load,
            // so a delayLoad instance fetches messages on first show.
            set
            {
                SetProperty(ref isShowingMessages, value);

                if (Messages == null)
                {
                    Task<ObservableCollectionEx<LogMessageViewModel>> task = Task.Run(() =>
                    {
                        return this.LoadMessagesAsync();
                    });
                    Messages = new BindableTask<ObservableCollectionEx<LogMessageViewModel>>(task);
                    Messages.PropertyChanged += Messages_PropertyChanged;
                }

                OnPropertyChanged(nameof(IsLoadingMessages));
                OnPropertyChanged(nameof(HasNoMessages));
                // Any change of expansion made directly through this setter clears the flag, so
                // only a load started after an auto-expand still finds it set and scrolls this
                // item into view.
                WasAutoExpandedDueToSelection = false;
            }
        }

        private bool areAllMessagesFiltered;

        public bool AreAllMessagesFiltered
        {
            get { return areAllMessagesFiltered; }
            set { SetProperty(ref areAllMessagesFiltered, value); }
        }

        public bool WasAutoExpandedDueToSelection { get; set; }

        public bool WasAutoExpandedDueToFilter { get; set; }

        public bool IsLoadingMessages
        {
            get
            {
                // True also when Messages is still null, so a shown but not yet started list reads
                // as loading rather than empty.
                return IsShowingMessages &&
                    (Messages == null || Messages.IsNotCompleted);
            }
        }

        public bool HasNoMessages
        {
            get
            {
                return IsShowingMessages &&
                    Messages != null &&
                    Messages.IsSuccessfullyCompleted &&
                    Messages.Result.Count == 0;
            }
        }

        private BindableTask<ObservableCollectionEx<LogMessageViewModel>> messages;

        public BindableTask<ObservableCollectionEx<LogMessageViewModel>> Messages
        {
            get { return messages; }
            // Raising the two dependent properties here covers every place that assigns a new
            // task.
            private set
            {
                SetProperty(ref messages, value);
                OnPropertyChanged(nameof(IsLoadingMessages));
                OnPropertyChanged(nameof(HasNoMessages));
            }
        }

        public void UpdateSummary()
        {
            OnPropertyChanged(nameof(Summary));
        }

        /// <summary>
        /// Each indent level adds 8 spaces, so level 0 gives none and each message is written by
        /// its own GetExportSummary at one level deeper. The header uses ErrorCount and
        /// WarningCount, which count every message, while only messages not marked IsFiltered are
        /// listed. Before the load has succeeded, only the header line is produced.
        /// </summary>
        public string GetExportSummary(int indentLevel = 0)
        {
            string indentation = new string(' ', 2 * 4 * indentLevel);

            StringBuilder summaryBuilder = new StringBuilder();
            summaryBuilder.Append(indentation);
            summaryBuilder.AppendFormat(Resources.MessageLog_Export_DocumentSummary, Document.Name, Document.PageCount, ErrorCount, WarningCount);
            summaryBuilder.AppendLine();
            foreach (LogMessageViewModel message in (Messages != null && Messages.IsSuccessfullyCompleted ? Messages.Result : Enumerable.Empty<LogMessageViewModel>()))
            {
                if (!message.IsFiltered)
                {
                    summaryBuilder.Append(message.GetExportSummary(indentLevel + 1));
                    summaryBuilder.AppendLine();
                }
            }
            return summaryBuilder.ToString();
        }

        public void ReplaceDocument(Document document)
        {
            this.document = document;

            if (Messages != null)
            {
                // Unhooking the old task stops its later completion from raising change
                // notifications for a list that is being replaced.
                Messages.PropertyChanged -= Messages_PropertyChanged;
            }
            Task<ObservableCollectionEx<LogMessageViewModel>> task = Task.Run(() =>
            {
                return this.LoadMessagesAsync();
            });
            Messages = new BindableTask<ObservableCollectionEx<LogMessageViewModel>>(task);
            Messages.PropertyChanged += Messages_PropertyChanged;

            // The name part of Summary depends on the document, so it must be raised even though
            // the counts will be raised again when the new load completes.
            UpdateSummary();
        }

        private async Task<ObservableCollectionEx<LogMessageViewModel>> LoadMessagesAsync()
        {
            ObservableCollectionEx<LogMessageViewModel> messages = new ObservableCollectionEx<LogMessageViewModel>();
            try
            {
                // Document is read when this runs on the pool thread, so a ReplaceDocument made
                // before then would load the newer document.
                IEnumerable<LogMessage> logMessages = await messageLogService.GetDocumentMessagesAsync(Document);
                foreach (LogMessage message in logMessages)
                {
                    messages.Add(new LogMessageViewModel(message));
                }

                // Items are built off the UI thread, but the scroll request has to be marshalled
                // to the dispatcher because it touches the view.
                if (WasAutoExpandedDueToSelection)
                {
                    // Scroll into view on UI thread
                    Application.Current.Dispatcher.Invoke(() =>
                    {
                        requestViewItemCallback(this);
                    });
                }
            }
            catch (Exception ex)
            {
                // After an error the method still returns the messages added so far, possibly
                // none, so the BindableTask completes successfully and the view shows that list
                // rather than a fault.
                ex.HandleApplicationException();
            }
            return messages;
        }

        private void HandleLogMessageEvent(LogMessageEventArgs e)
        {
            try
            {
                // Every instance receives every LogMessageEvent, so messages for other documents
                // are ignored here.
                if (e.Document == Document)
                {
                    AddMessage(e.Message);
                }
            }
            catch (Exception ex)
            {
                ex.HandleApplicationException();
            }
        }

        /// <summary>
        /// Set between the documents-loading start and end events; while it is set, AddMessage
        /// appends without asking the view to scroll.
        /// </summary>
        private bool isLoadingBatch = false;

        private void HandleDocumentsLoadingStart(object data)
        {
            // Live messages are not received during a batch; the reload in the end handler fetches
            // the document's messages from the service instead.
            eventAggregator.GetEvent<LogMessageEvent>().Unsubscribe(HandleLogMessageEvent);
            isLoadingBatch = true;
        }

        private void HandleDocumentsLoadingEnd(object data)
        {
            isLoadingBatch = false;
            eventAggregator.GetEvent<LogMessageEvent>().Subscribe(HandleLogMessageEvent, ThreadOption.UIThread);

            // The whole list is rebuilt after every batch, replacing whatever collection was bound
            // before.
            Task<ObservableCollectionEx<LogMessageViewModel>> task = Task.Run(() =>
            {
                return this.LoadMessagesAsync();
            });
            Messages = new BindableTask<ObservableCollectionEx<LogMessageViewModel>>(task);
            Messages.PropertyChanged += Messages_PropertyChanged;
        }

        private void AddMessage(LogMessage message)
        {
            try
            {
                // Messages that arrive before the load has succeeded, or after it failed, are
                // dropped here.
                if (Messages != null && messages.IsSuccessfullyCompleted)
                {
                    var messageViewModel = new LogMessageViewModel(message);
                    messages.Result.Add(messageViewModel);
                    // No scroll request is made during a batch.
                    if (!isLoadingBatch)
                    {
                        requestViewItemCallback(messageViewModel);
                    }

                    // Only the count for the new message's severity is re-raised, along with
                    // Summary, since the count getters recount the collection on each read.
                    if (message.Severity == LogMessageSeverity.Error)
                    {
                        OnPropertyChanged(nameof(ErrorCount));
                    }
                    else if (message.Severity == LogMessageSeverity.Warning)
                    {
                        OnPropertyChanged(nameof(WarningCount));
                    }
                    else if (message.Severity == LogMessageSeverity.Info)
                    {
                        OnPropertyChanged(nameof(InfoCount));
                    }
                    OnPropertyChanged(nameof(Summary));
                }
            }
            catch (Exception ex)
            {
                ex.HandleApplicationException();
            }
        }

        private void Messages_PropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            // Reacts only to IsNotCompleted changing, which happens once when the load task
            // finishes, and re-raises every property derived from the result.
            if (e.PropertyName == nameof(Messages.IsNotCompleted))
            {
                OnPropertyChanged(nameof(IsLoadingMessages));
                OnPropertyChanged(nameof(HasNoMessages));
                OnPropertyChanged(nameof(ErrorCount));
                OnPropertyChanged(nameof(WarningCount));
                OnPropertyChanged(nameof(InfoCount));
                OnPropertyChanged(nameof(Summary));
            }
        }

        private void CopyDocumentMessagesToClipboard()
        {
            try
            {
                // Uses the top-level export at indent level 0. Clipboard errors go to the shared
                // application exception handler.
                Clipboard.SetText(GetExportSummary(), TextDataFormat.Text);
            }
            catch (Exception ex)
            {
                ex.HandleApplicationException();
            }
        }
    }
}
