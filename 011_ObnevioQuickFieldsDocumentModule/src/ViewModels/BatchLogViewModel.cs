using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text;
using System.Windows;
using Obnevio.QuickFields.ExceptionHandling;
using Obnevio.QuickFields.Interfaces;
using Obnevio.QuickFields.Models;
using Obnevio.QuickFields.ViewModels;
using Microsoft.Practices.Prism.Commands;
using Microsoft.Practices.Prism.Mvvm;
using Microsoft.Practices.Prism.PubSubEvents;

namespace Obnevio.QuickFields.DocumentModule.ViewModels
{
    /// <summary>
    /// The log for a batch of documents.
    /// </summary>
    public class BatchLogViewModel : BindableBase
    {
        private readonly IEventAggregator eventAggregator;
        private readonly IMessageLogService messageLogService;
        /// <summary>
        /// Every add or remove raises CollectionChanged and recomputes the batch summary from the
        /// service.
        /// </summary>
        private ObservableCollectionEx<DocumentLogViewModel> documentLogs = new ObservableCollectionEx<DocumentLogViewModel>();
        private bool isShowingDocuments = true;
        private bool areAllDocumentsFiltered;
        private int errorCount;
        private int warningCount;
        private int pageCount;
        private int identifiedDocumentCount;
        private int unidentifiedDocumentCount;
        private Dictionary<string, int> documentClassCounts = new Dictionary<string, int>();
        private Dictionary<LogMessage, int> errorMessageCounts = new Dictionary<LogMessage, int>();

        /// <summary>
        /// Initializes a new instance of the <see cref="BatchLogViewModel"/> class.
        /// </summary>
        /// <param name="messageLogService">The message log service.</param>
        /// <param name="eventAggregator">The event aggregator.</param>
        /// <param name="batchID">The batch ID.</param>
        /// <param name="batchScanTime">The batch scan time.</param>
        public BatchLogViewModel(IMessageLogService messageLogService, IEventAggregator eventAggregator, string batchID, DateTime batchScanTime)
        {
            this.messageLogService = messageLogService;
            this.eventAggregator = eventAggregator;
            this.BatchID = batchID;
            this.BatchScanTime = batchScanTime;

            documentLogs.CollectionChanged += DocumentLogs_CollectionChanged;
            // Commands are built before UpdateSummary, so they exist even when the first summary
            // request fails.
            CopyBatchMessagesCommand = new DelegateCommand(CopyBatchMessagesToClipboard);
            ExpandAllCommand = new DelegateCommand(() => { ExpandCollapseAll(true); });
            CollapseAllCommand = new DelegateCommand(() => { ExpandCollapseAll(false); });
            // Computes the counts for the empty collection so the summary properties hold service
            // values from the start.
            UpdateSummary();
        }

        /// <summary>
        /// The command to copy the batch messages to the clipboard. This is a DelegateCommand.
        /// </summary>
        public DelegateCommand CopyBatchMessagesCommand { get; private set; }

        /// <summary>
        /// The command to expand all of the document message lists to show all messages. This is a DelegateCommand.
        /// </summary>
        public DelegateCommand ExpandAllCommand { get; private set; }

        /// <summary>
        /// The command to collapse all of the document message lists to hide all messages. This is a DelegateCommand.
        /// </summary>
        public DelegateCommand CollapseAllCommand { get; private set; }

        /// <summary>
        /// Gets the batch ID.
        /// </summary>
        public string BatchID { get; private set; }

        /// <summary>
        /// Gets the batch scan time.
        /// </summary>
        public DateTime BatchScanTime { get; private set; }

        /// <summary>
        /// Gets or sets a value indicating whether this batch shows all of its documents.
        /// </summary>
        public bool IsShowingDocuments
        {
            get { return isShowingDocuments; }
            set
            {
                SetProperty(ref isShowingDocuments, value, nameof(IsShowingDocuments));
                // Any explicit expand or collapse, including one made by the user, clears the
                // selection auto-expand flag.
                WasAutoExpandedDueToSelection = false;
            }
        }

        /// <summary>
        /// Gets or sets a value indicating whether this batch does not show any of its documents.
        /// </summary>
        public bool AreAllDocumentsFiltered
        {
            get { return areAllDocumentsFiltered; }
            set { SetProperty(ref areAllDocumentsFiltered, value, nameof(AreAllDocumentsFiltered)); }
        }

        /// <summary>
        /// Gets or sets a value indicating whether this batch has automatically expanded documents to show the selected document.
        /// </summary>
        public bool WasAutoExpandedDueToSelection { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether this batch has automatically expanded documents to show the filtered documents.
        /// </summary>
        public bool WasAutoExpandedDueToFilter { get; set; }

        /// <summary>
        /// Gets the batch summary.
        /// </summary>
        public string Summary
        {
            get
            {
                try
                {
                    // The batch ID must hold at least four underscore-separated parts: the third
                    // an invariant-culture date and the fourth a time starting with six digits
                    // HHmmss, such as "153045" for 15:30:45. Any other shape throws and yields the
                    // unknown text.
                    string[] arr = BatchID.Split(new char[] { '_' });
                    DateTime dt = DateTime.Parse(arr[2], CultureInfo.InvariantCulture);
                    string time = arr[3];
                    int year = dt.Year;
                    int month = dt.Month;
                    int day = dt.Day;
                    int hour = int.Parse(time[0].ToString() + time[1].ToString());
                    int minute = int.Parse(time[2].ToString() + time[3].ToString());
                    int second = int.Parse(time[4].ToString() + time[5].ToString());
                    // The new DateTime has Kind Unspecified, which ToLocalTime treats as UTC, so
                    // the ID time is read as UTC.
                    DateTime scantime = new DateTime(year, month, day, hour, minute, second);
                    DateTime localTime = scantime.ToLocalTime();
                    DateTime todayEnd = DateTime.Today.AddDays(1);
                    DateTime yesterdayBegin = DateTime.Today.AddDays(-1);
                    // The bounds are exclusive, so a time of exactly midnight today or yesterday
                    // falls into the dated past format.
                    if (localTime > DateTime.Today && localTime < todayEnd)
                    {
                        return localTime.ToLongTimeString();
                    }
                    else if (localTime > yesterdayBegin && localTime < DateTime.Today)
                    {
                        return string.Format(Resources.MessageLog_Batch_Yesterday, localTime.ToLongTimeString());
                    }
                    else
                    {
                        return string.Format(Resources.MessageLog_Batch_Past, localTime.ToShortDateString(), localTime.ToLongTimeString());
                    }
                }
                catch
                {
                    return Resources.MessageLog_Batch_Unknown;
                }
            }
        }

        /// <summary>
        /// Gets the collection of document logs in this batch.
        /// </summary>
        public ObservableCollectionEx<DocumentLogViewModel> DocumentLogs
        {
            get { return documentLogs; }
        }

        /// <summary>
        /// Gets or sets the number of errors recorded in this batch.
        /// </summary>
        public int ErrorCount
        {
            get { return errorCount; }
            set
            {
                SetProperty(ref errorCount, value, nameof(ErrorCount));
                // The combined summary depends on both counts, so each setter raises its change.
                OnPropertyChanged(nameof(ErrorsAndWarningsSummary));
            }
        }

        /// <summary>
        /// Gets or sets the number of warnings recorded in this batch.
        /// </summary>
        public int WarningCount
        {
            get { return warningCount; }
            set
            {
                SetProperty(ref warningCount, value, nameof(WarningCount));
                OnPropertyChanged(nameof(ErrorsAndWarningsSummary));
            }
        }

        /// <summary>
        /// Gets the number of errors and/or warnings recorded in this batch.
        /// </summary>
        public string ErrorsAndWarningsSummary
        {
            get
            {
                // No errors and no warnings give an empty string, so nothing is shown.
                if (WarningCount > 0)
                {
                    if (ErrorCount > 0)
                    {
                        return string.Format(Resources.MessageLog_Summary_ErrorsAndWarnings, ErrorCount, WarningCount);
                    }
                    else
                    {
                        return string.Format(Resources.MessageLog_Summary_WarningCount, WarningCount);
                    }
                }
                else if (ErrorCount > 0)
                {
                    return string.Format(Resources.MessageLog_Summary_ErrorCount, ErrorCount);
                }
                else
                {
                    return string.Empty;
                }
            }
        }

        /// <summary>
        /// Gets or sets the number of pages in this batch.
        /// </summary>
        public int PageCount
        {
            get { return pageCount; }
            set
            {
                SetProperty(ref pageCount, value, nameof(PageCount));
                OnPropertyChanged(nameof(PageCountSummary));
            }
        }

        /// <summary>
        /// Gets the number of pages in this batch.
        /// </summary>
        public string PageCountSummary
        {
            get
            {
                return string.Format(Resources.MessageLog_Summary_PageCount, PageCount);
            }
        }

        /// <summary>
        /// Gets or sets the number of identified documents in this batch.
        /// </summary>
        public int IdentifiedDocumentCount
        {
            get { return identifiedDocumentCount; }
            set
            {
                SetProperty(ref identifiedDocumentCount, value, nameof(IdentifiedDocumentCount));
                OnPropertyChanged(nameof(DocumentsSummary));
            }
        }

        /// <summary>
        /// Gets or sets the number of unidentified documents in this batch.
        /// </summary>
        public int UnidentifiedDocumentCount
        {
            get { return unidentifiedDocumentCount; }
            set
            {
                SetProperty(ref unidentifiedDocumentCount, value, nameof(UnidentifiedDocumentCount));
                OnPropertyChanged(nameof(DocumentsSummary));
            }
        }

        /// <summary>
        /// Gets the document summary for this batch.
        /// </summary>
        public string DocumentsSummary
        {
            get
            {
                // Any unidentified document selects the mixed wording, whose total counts
                // identified and unidentified together; for example 3 identified and 2
                // unidentified give 5 documents, 2 unidentified.
                if (UnidentifiedDocumentCount > 0)
                {
                    int totalDocCount = IdentifiedDocumentCount + UnidentifiedDocumentCount;
                    if (totalDocCount == 1)
                    {
                        return Resources.MessageLog_Summary_OneUnidentifiedDoc;
                    }
                    else
                    {
                        return string.Format(Resources.MessageLog_Summary_MixedDocuments, totalDocCount, UnidentifiedDocumentCount);
                    }
                }
                else if (IdentifiedDocumentCount > 0)
                {
                    if (IdentifiedDocumentCount == 1)
                    {
                        return Resources.MessageLog_Summary_OneDoc;
                    }
                    else
                    {
                        return string.Format(Resources.MessageLog_Summary_AllIdentified, IdentifiedDocumentCount);
                    }
                }
                else
                {
                    return string.Empty;
                }
            }
        }

        /// <summary>
        /// Gets summaries of the number of documents identified by each document class in this batch.
        /// </summary>
        public IEnumerable<string> DocumentClassSummaries
        {
            get
            {
                List<string> summaries = new List<string>();
                summaries.Add(Resources.MessageLog_Summary_DocumentsByDocumentClass);
                // The header line is always present, even when no document classes are counted.
                foreach (var item in documentClassCounts)
                {
                    summaries.Add(string.Format(Resources.MessageLog_Summary_DocumentClassCount, item.Key, item.Value));
                }

                return summaries;
            }
        }

        /// <summary>
        /// Gets summaries of the number of warnings and errors in this batch.
        /// </summary>
        public IEnumerable<ErrorMessageSummary> ErrorMessageSummaries
        {
            get
            {
                List<ErrorMessageSummary> summaries = new List<ErrorMessageSummary>();
                foreach (var item in errorMessageCounts)
                {
                    // Any severity other than Warning is listed as an error.
                    summaries.Add(new ErrorMessageSummary(item.Key.Message, item.Key.Severity == LogMessageSeverity.Warning, item.Value));
                }

                summaries.Sort(ErrorMessageSummary.Compare);
                return summaries;
            }
        }

        /// <summary>
        /// Updates the summary of information about this batch.
        /// </summary>
        public void UpdateSummary()
        {
            try
            {
                // The service receives the Document of every log in the collection; a null result
                // keeps the previous counts.
                var summary = messageLogService.GetBatchSummary(DocumentLogs.Select((DocumentLogViewModel docLog) => docLog.Document));
                if (summary != null)
                {
                    UpdateSummary(summary);
                }
            }
            catch (Exception ex)
            {
                ex.HandleApplicationException();
            }
        }

        /// <summary>
        /// Gets the summary of statistics information about the batch and documents contained in this batch log.
        /// </summary>
        /// <returns>The batch summary and documents.</returns>
        public string GetExportSummary()
        {
            DateTime localTime = BatchScanTime.ToLocalTime();
            // The export always uses the dated format, unlike Summary, which uses today or
            // yesterday wording.
            string timeString = string.Format(Resources.MessageLog_Batch_Past, localTime.ToShortDateString(), localTime.ToLongTimeString());
            StringBuilder summary = new StringBuilder();
            summary.AppendFormat(Resources.MessageLog_Export_BatchSummary, timeString, IdentifiedDocumentCount + UnidentifiedDocumentCount, UnidentifiedDocumentCount, PageCount, ErrorCount, WarningCount);
            summary.AppendLine();
            foreach (DocumentLogViewModel docLog in DocumentLogs)
            {
                // Documents whose messages are all filtered out are left out of the export, but
                // the batch totals above still count them.
                if (!docLog.AreAllMessagesFiltered)
                {
                    summary.Append(docLog.GetExportSummary(1));
                }
            }

            return summary.ToString();
        }

        private void CopyBatchMessagesToClipboard()
        {
            try
            {
                // Clipboard access can fail while another process holds the clipboard; the failure
                // is reported instead of crashing the command.
                Clipboard.SetText(GetExportSummary(), TextDataFormat.Text);
            }
            catch (Exception ex)
            {
                ex.HandleApplicationException();
            }
        }

        private void ExpandCollapseAll(bool expand)
        {
            foreach (DocumentLogViewModel docLog in DocumentLogs)
            {
                docLog.IsShowingMessages = expand;
            }
        }

        private void UpdateSummary(BatchLogSummary newSummary)
        {
            ErrorCount = newSummary.ErrorCount;
            WarningCount = newSummary.WarningCount;
            PageCount = newSummary.PageCount;
            IdentifiedDocumentCount = newSummary.IdentifiedDocumentCount;
            UnidentifiedDocumentCount = newSummary.UnidentifiedDocumentCount;
            // The dictionaries are taken over from the service summary and replaced whole on each
            // update.
            this.documentClassCounts = newSummary.DocumentClassCounts;
            this.errorMessageCounts = newSummary.ErrorMessageCounts;
            // The message log view lists both sums, so both are announced.
            OnPropertyChanged(nameof(DocumentClassSummaries));
            OnPropertyChanged(nameof(ErrorMessageSummaries));
            OnPropertyChanged(nameof(Summary));
        }

        private void DocumentLogs_CollectionChanged(object sender, System.Collections.Specialized.NotifyCollectionChangedEventArgs e)
        {
            try
            {
                UpdateSummary();
            }
            catch (Exception ex)
            {
                ex.HandleApplicationException();
            }
        }

        /// <summary>
        /// A summary of statistics about a specific warning or error.
        /// </summary>
        public class ErrorMessageSummary
        {
            /// <summary>
            /// Initializes a new instance of the <see cref="ErrorMessageSummary"/> class.
            /// </summary>
            /// <param name="message">The message.</param>
            /// <param name="isWarning">Whether this is a warning.</param>
            /// <param name="count">The count.</param>
            public ErrorMessageSummary(string message, bool isWarning, int count)
            {
                Message = message;
                IsWarning = isWarning;
                Count = count;
            }

            /// <summary>
            /// Gets the description.
            /// </summary>
            public string Summary
            {
                get
                {
                    return string.Format(Resources.MessageLog_Summary_ErrorMessageCount, Message, Count);
                }
            }

            /// <summary>
            /// Compares two ErrorMessageSummaries for sorting.
            /// </summary>
            /// <param name="first">The first summary.</param>
            /// <param name="second">The second summary.</param>
            /// <returns>The sort order.</returns>
            public static int Compare(ErrorMessageSummary first, ErrorMessageSummary second)
            {
                // Errors sort before warnings; inside each group, higher counts come first, and
                // equal counts sort by message text.
                if (!first.IsWarning && second.IsWarning)
                {
                    return -1;
                }
                else if (first.IsWarning && !second.IsWarning)
                {
                    return 1;
                }
                else
                {
                    if (first.Count == second.Count)
                    {
                        return first.Message.CompareTo(second.Message);
                    }
                    else
                    {
                        // Negation reverses the order so the larger count sorts first; for example
                        // counts 5 and 2 give -1.
                        return -first.Count.CompareTo(second.Count);
                    }
                }
            }

            /// <summary>
            /// Gets the message text of the error or warning.
            /// </summary>
            public string Message { get; private set; }

            /// <summary>
            /// Gets a value indicating whether the message is a warning.
            /// </summary>
            public bool IsWarning { get; private set; }

            /// <summary>
            /// Gets the number of times this warning or error is added to the log.
            /// </summary>
            public int Count { get; private set; }
        }
    }
}
