/*
 * Turns document errors into log messages. When a document is loaded or created, one
 * LogMessageEvent is published per error. Callers can also fetch a document's messages on a
 * background task, or fold a batch of documents into a BatchLogSummary of class, page, error and
 * warning counts. All three paths share CreateLogMessage for severity and page mapping.
 */
using Obnevio.QuickFields.Events;
using Obnevio.QuickFields.Interfaces;
using Obnevio.QuickFields.Models;
using Microsoft.Practices.Prism.PubSubEvents;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace Obnevio.QuickFields.DocumentModule.Services
{
    public class MessageLogService : IMessageLogService
    {
        private readonly IEventAggregator eventAggregator;

        private readonly LogMessageEvent logEvent;

        public MessageLogService(IEventAggregator aggregator)
        {
            this.eventAggregator = aggregator;
            this.logEvent = eventAggregator.GetEvent<LogMessageEvent>();

            eventAggregator.GetEvent<DocumentLoadedEvent>().Subscribe(OnDocumentLoaded);
            eventAggregator.GetEvent<DocumentCreatedEvent>().Subscribe((d) => OnDocumentLoaded(d.Document));
        }

        #region IMessageLogService Methods

        /// <summary>
        /// Converts every entry in document.Errors, informational ones included, on a thread-pool
        /// task.
        /// </summary>
        public async Task<IEnumerable<LogMessage>> GetDocumentMessagesAsync(Document document)
        {
            return await Task.Run<IEnumerable<LogMessage>>(() =>
            {
                List<LogMessage> messages = new List<LogMessage>();

                foreach (var error in document.Errors)
                {
                    messages.Add(CreateLogMessage(error));
                }

                return messages;
            });
        }

        /// <summary>
        /// Returns null for an empty sequence, and the batch ID comes from the first document only.
        /// Documents without a class count as unidentified and stay out of DocumentClassCounts.
        /// </summary>
        public BatchLogSummary GetBatchSummary(IEnumerable<Document> batchDocuments)
        {
            BatchLogSummary summary = null;

            foreach (Document document in batchDocuments)
            {
                if (summary == null)
                {
                    summary = new BatchLogSummary(document.BatchID);
                }

                if (string.IsNullOrEmpty(document.DocumentClass))
                {
                    summary.UnidentifiedDocumentCount++;
                }
                else
                {
                    summary.IdentifiedDocumentCount++;

                    if (!summary.DocumentClassCounts.ContainsKey(document.DocumentClass))
                    {
                        summary.DocumentClassCounts[document.DocumentClass] = 1;
                    }
                    else
                    {
                        summary.DocumentClassCounts[document.DocumentClass]++;
                    }
                }

                summary.PageCount += document.PageCount;

                // Entries that are neither errors nor warnings are skipped, so they add to no
                // count. Messages are merged only when LogMessage's equality makes them the same
                // dictionary key.
                foreach (DocumentError error in document.Errors)
                {
                    if (error.IsError)
                    {
                        summary.ErrorCount++;
                    }
                    else if (error.IsWarning)
                    {
                        summary.WarningCount++;
                    }
                    else
                    {
                        continue;
                    }

                    var logMessage = CreateLogMessage(error);

                    if (!summary.ErrorMessageCounts.ContainsKey(logMessage))
                    {
                        summary.ErrorMessageCounts[logMessage] = 1;
                    }
                    else
                    {
                        summary.ErrorMessageCounts[logMessage]++;
                    }
                }
            }

            return summary;
        }

        #endregion

        #region Private Methods

        private void OnDocumentLoaded(Document document)
        {
            LogMessages(document);
        }

        private void LogMessages(Document document)
        {
            foreach (DocumentError error in document.Errors)
            {
                logEvent.Publish(new LogMessageEventArgs(document.BatchID, document, CreateLogMessage(error)));
            }
        }

        /// <summary>
        /// Error takes precedence over warning when both flags are set, and anything else is
        /// Information. A page number of zero or below becomes -1.
        /// </summary>
        private LogMessage CreateLogMessage(DocumentError error)
        {
            var severity = error.IsError ? LogMessageSeverity.Error : error.IsWarning ? LogMessageSeverity.Warning : LogMessageSeverity.Information;

            return new LogMessage(error.ErrorCode, LogMessageType.DocumentError, error.Message, severity, error.PageNumber > 0 ? error.PageNumber : -1, error.Source);
        }

        #endregion
    }
}
