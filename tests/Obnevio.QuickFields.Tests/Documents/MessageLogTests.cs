/*
 * Builds the message log view model over a test client, captures documents with errors and checks
 * the batch grouping and the summary strings that UpdateSummary computes. It then checks that
 * storing or removing a document drops it from the batch. The second test drives the filter's
 * change events and reset command, and the export line of single log messages.
 */
using System.Linq;
using Obnevio.QuickFields.DocumentModule.ViewModels;
using Obnevio.QuickFields.Events;
using Obnevio.QuickFields.Interfaces;
using Obnevio.QuickFields.Models;
using Xunit;

namespace Obnevio.QuickFields.Tests.Documents
{
    /// <summary>
    /// The message log and its service: the log groups the documents by batch and sums up
    /// each batch; the filter decides which messages show, and a message exports as one line.
    /// (A document's message list is loaded by a method that also touches WPF's Application, so
    /// it does not run here.)
    /// </summary>
    public class MessageLogTests
    {
        [Fact]
        public void MessageLogGroupsDocumentsByBatchAndSumsThemUp()
        {
            using (var client = new DocumentsClient())
            {
                var log = new MessageLogViewModel(client.MessageLog, client.Events, client.Store, client.Application, null, client.Selection);

                // The two DocumentErrors marked false and the one marked true give the "2 errors,
                // 1 warnings" below. The page strings give the page count, 2 + 1 + 1 = 4.
                Document first = client.Capture("Invoice 1", new[]
                {
                    new DocumentError("Barcode not found", false, "Barcode", 12, 1),
                    new DocumentError("Low contrast", true, "Image", 20, 2),
                }, "page one", "page two");
                Document second = client.Capture("Invoice 2", new[] { new DocumentError("Barcode not found", false, "Barcode", 12, 1) }, "page one");
                Document unidentified = client.Capture("Unidentified 1", null, "page one");
                // Clearing the class configuration after capture makes this document the 1
                // unidentified in the documents summary, leaving "Invoices: 2" for the other two.
                unidentified.DocumentClassConfiguration = null;

                BatchLogViewModel batch = Assert.Single(log.BatchLogs);
                Assert.Equal(client.Batches.CurrentBatchID, batch.BatchID);
                Assert.Equal(new[] { "Invoice 1", "Invoice 2", "Unidentified 1" }, batch.DocumentLogs.Select(d => d.Document.Name));
                Assert.True(log.ExportCommand.CanExecute());

                var announced = new System.Collections.Generic.List<string>();
                batch.PropertyChanged += (s, e) => announced.Add(e.PropertyName);
                // The sums are asserted only after this explicit call, and the handler is attached
                // first so that the property announcements it raises are caught.
                batch.UpdateSummary();
                // The view's lists of the sums follow them.
                Assert.Contains(nameof(batch.ErrorMessageSummaries), announced);
                Assert.Equal("2 errors, 1 warnings", batch.ErrorsAndWarningsSummary);
                Assert.Equal("4 pages", batch.PageCountSummary);
                Assert.Equal("3 documents, 1 unidentified", batch.DocumentsSummary);
                Assert.Equal(new[] { "Invoices: 2" }, batch.DocumentClassSummaries.Skip(1));
                // "Barcode not found" occurs once in each invoice, so its summary counts 2 across
                // the documents.
                BatchLogViewModel.ErrorMessageSummary barcode = batch.ErrorMessageSummaries.First(s => s.Message == "Barcode not found");
                Assert.Equal(2, barcode.Count);

                // A stored or removed document leaves the log.
                client.Events.GetEvent<DocumentStoredEvent>().Publish(first);
                client.Store.RemoveDocument(unidentified);
                Assert.Equal(new[] { "Invoice 2" }, batch.DocumentLogs.Select(d => d.Document.Name));
            }
        }

        [Fact]
        public void MessageFilterAndExportLine()
        {
            var filter = new MessageLogFilterViewModel();
            int changes = 0;
            filter.FilterChanged += (s, e) => changes++;
            Assert.True(filter.NoFiltersApplied);
            // Only this first false and the search text raise FilterChanged; setting ShowWarnings
            // to the same value again raises nothing, hence 2.
            filter.ShowWarnings = false;
            filter.SearchText = "total";
            filter.ShowWarnings = false;
            Assert.Equal(2, changes);
            Assert.False(filter.NoFiltersApplied);
            // The reset restores ShowWarnings and clears SearchText with a single FilterChanged,
            // taking the count from 2 to 3.
            filter.ResetAllFiltersCommand.Execute();
            Assert.True(filter.NoFiltersApplied && filter.ShowWarnings && filter.SearchText == null);
            Assert.Equal(3, changes);

            var message = new LogMessageViewModel(new LogMessage(12, LogMessageType.DocumentError, "Barcode not found", LogMessageSeverity.Error, 2, "Barcode"));
            // An indent level of 1 prefixes eight spaces, and page 2 appends "(page 2)".
            Assert.Equal("        Error: Barcode not found (page 2)", message.GetExportSummary(1));
            var info = new LogMessageViewModel(new LogMessage(0, LogMessageType.Process, "Done", LogMessageSeverity.Information, 0, "Process"));
            // Page 0 and no indent level give the bare "Severity: text" form.
            Assert.Equal("Information: Done", info.GetExportSummary());
        }
    }
}
