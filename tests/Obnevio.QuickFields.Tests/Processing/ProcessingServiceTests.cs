/*
 * Runs the processing service end to end through a ProcessingClient. Each test builds a fresh
 * client and either plays a scan or calls the service directly. Where the work runs in the
 * background, it waits for the completion event. It then checks the documents gathered from the
 * published events, the files in the local store, the saved session count or the statistics.
 */
using System;
using System.IO;
using System.Linq;
using System.Threading;
using Microsoft.Practices.Prism.PubSubEvents;
using Obnevio.QuickFields.Configuration;
using Obnevio.QuickFields.Models;
using Obnevio.QuickFields.ProcessingModule.Services;
using Obnevio.QuickFields.Services;
using Unity;
using Xunit;

namespace Obnevio.QuickFields.Tests.Processing
{
    public class ProcessingServiceTests
    {
        // The scan events drive the runtime; documents come out classified, validated and in the local store.
        [Fact]
        public void ScannedPagesBecomeValidatedDocumentsInTheLocalStore()
        {
            var client = new ProcessingClient(ProcessingClient.Class("TestInvoice"));
            client.StartScanning();
            client.ScanPages(1, 2, 3, 4);
            client.StopScanning();
            client.WaitForCompletion();

            // Four pages come out as two documents of two pages each, and both carry the class's
            // document name.
            Assert.Equal(new[] { "TestInvoice:TestInvoice document:[1,2]", "TestInvoice:TestInvoice document:[3,4]" }, client.Describe(client.Created));
            foreach (Document document in client.Created)
            {
                Assert.Equal(@"\Scans\TestInvoice", document.Path);
                Assert.Equal(DocumentReviewState.ReadyForExport, document.Status);
                // Total is required and has no value in the class, so it is the one error;
                // Customer already holds 1001.
                DocumentError error = Assert.Single(document.ValidationErrors);
                Assert.Equal("Document.Field.Total", error.Source);
                Assert.True(error.IsError);

                Document stored = client.LoadStored(document);
                Assert.Equal(document.Name, stored.Name);
                Assert.Equal("TestInvoice", stored.DocumentClass);
                // The stored field value is compared as a sequence that holds the single value
                // 1001.
                Assert.Equal(new object[] { "1001" }, (System.Collections.IEnumerable)stored.GetFieldValue("Customer"));
            }
        }

        // With a session: identification picks the class (even first pages stay unidentified), the
        // classes that use the count get it, and the next count is saved for the session.
        [Fact]
        public void SessionScanClassifiesDocumentsAndKeepsTheCount()
        {
            DocumentClassConfiguration invoice = ProcessingClient.Class("TestInvoice");
            invoice.UsesCount = true;
            var session = new SessionConfiguration(new ConfigurationItem("Mail room", null, Guid.NewGuid().ToString(), ConfigurationType.Session, null, DateTime.UtcNow));
            session.DocumentClasses.Add(invoice);
            var client = new ProcessingClient(session);
            client.StartScanning();
            client.ScanPages(2, 3, 4, 5);
            client.StopScanning();
            client.WaitForCompletion();

            // Pages 2 to 5 give an unclassed document for page 2 and two invoices, [3,4] and [5].
            Assert.Equal(new[] { ":Document:[2]", "TestInvoice:TestInvoice document:[3,4]", "TestInvoice:TestInvoice document:[5]" }, client.Describe(client.Created));
            // Only the two invoices get a count, 1 and 2; they are sorted as strings so the order
            // of creation does not matter.
            Assert.Equal(new[] { "1", "2" }, client.Created.Where(d => d.DocumentClass == "TestInvoice").Select(d => (string)d.Tokens["Count"]).OrderBy(c => c));
            Assert.Empty(client.Created.Single(d => d.DocumentClass == "").ValidationErrors);
            // The variables are saved just after ProcessingCompletedEvent.
            string saved = null;
            // Polls up to 100 times with 50 ms between tries, about 5 seconds, until the saved
            // count reads 3, the value after the last one given out; an IOException just counts as
            // one more try.
            for (int i = 0; i < 100 && saved != "3"; i++, Thread.Sleep(50))
            {
                try { saved = SessionConfiguration.LoadSessionVariables(session.ContextID).SingleOrDefault(v => v.Name == "Count")?.Value; }
                catch (IOException) { }
            }
            Assert.Equal("3", saved);
        }

        // A class that requires review: the document waits for the signed-in reviewer, and for the others required.
        [Theory]
        [InlineData(new[] { "anna", "ben" }, true, DocumentReviewState.NeedsReview | DocumentReviewState.NeedsAdditionalReview)]
        public void ReviewStateFollowsTheReviewers(string[] reviewers, bool requireAll, DocumentReviewState expected)
        {
            DocumentClassConfiguration invoice = ProcessingClient.Class("TestInvoice");
            invoice.RequiresReview = true;
            invoice.ReviewOptions.RequireAll = requireAll;
            invoice.ReviewOptions.Reviewers.AddRange(reviewers.Select(r => new Obnevio.QuickFields.Connection.Models.Application.Reviewer { UserName = r }));
            var client = new ProcessingClient(invoice);
            // The server runs only for the sign-in. The address has to be in the options before
            // SetCurrentUser reads it, and the scan afterwards runs with the server already
            // disposed.
            using (var server = new QuickFieldsServer.Server(0))
            {
                server.Start();
                server.AddUser("anna", "pw");
                client.Options.SetOption("QuickFieldsServer", "ServerAddress", server.BaseUri.AbsoluteUri);
                // .Result blocks until the sign-in task finishes, and the test fails if it returns
                // false.
                Assert.True(client.Container.Resolve<Interfaces.IAccountService>().SetCurrentUser("anna", Obnevio.QuickFields.Connection.Util.ConvertStringToSecureString("pw")).Result);
            }
            client.StartScanning();
            client.ScanPages(1);
            client.StopScanning();
            client.WaitForCompletion();

            // With two reviewers, requireAll set and the first reviewer signed in, the single
            // document carries both flags.
            Assert.Equal(expected, Assert.Single(client.Created).Status);
        }

        // While paused, scanned pages wait; stop either discards them (files deleted) or processes them.
        [Theory]
        [InlineData(true)]
        [InlineData(false)]
        public void StopAfterPauseDiscardsOrProcessesQueuedPages(bool discard)
        {
            var client = new ProcessingClient(ProcessingClient.Class("TestInvoice"));
            client.StartScanning();
            client.Processing.Pause();
            // Pages are made and published one by one here, not through ScanPages, so the test
            // keeps them to check their image files.
            Page[] pages = { client.NewPage(1), client.NewPage(2) };
            foreach (Page page in pages)
            {
                client.Events.GetEvent<Events.PageScannedEvent>().Publish(page);
            }
            // Nothing is created while processing is paused.
            Assert.Empty(client.Created);

            // Stop is called without a ScanningStoppedEvent, and both choices still end with a
            // completion event.
            client.Processing.Stop(discard);
            client.WaitForCompletion();

            Assert.Equal(discard ? new string[0] : new[] { "TestInvoice:TestInvoice document:[1,2]" }, client.Describe(client.Created));
            // Discarding deletes both image files; processing keeps both.
            Assert.Equal(!discard, pages.All(p => File.Exists(p.ImageFile)));
        }

        // Reprocessing with another class updates the same documents in place.
        [Fact]
        public void ReprocessingWithAnotherClassUpdatesTheDocuments()
        {
            DocumentClassConfiguration receipt = ProcessingClient.Class("TestReceipt");
            var client = new ProcessingClient(ProcessingClient.Class("TestInvoice"));
            client.StartScanning();
            client.ScanPages(1, 2);
            client.StopScanning();
            client.WaitForCompletion();
            Document original = Assert.Single(client.Created);

            // The receipt class is handed in directly and is not among the client's
            // configurations; the second wait needs a new completion, which the reset in
            // WaitForCompletion ensures.
            client.Processing.ProcessDocuments(receipt, new[] { original });
            client.WaitForCompletion();

            // Last picks the latest update with the new class; its ID and pages must match the
            // original's.
            Document updated = client.Updated.Last(d => d.DocumentClass == "TestReceipt");
            Assert.Equal(original.ID, updated.ID);
            Assert.Equal("TestReceipt document", updated.Name);
            Assert.Equal(new[] { "Page_1", "Page_2" }, updated.Pages.Select(p => p.ID));
            Assert.Equal("TestReceipt", client.LoadStored(updated).DocumentClass);
        }

        // One page is run through the class's page processes again, in place.
        [Fact]
        public void ProcessPageReExtractsOnePageInPlace()
        {
            var client = new ProcessingClient(ProcessingClient.Class("TestInvoice"));
            Page page = client.NewPage(5);

            // The text and location files are there as soon as ProcessPage returns, with no wait,
            // and are named after the page ID (Page_5), not after the image file scan5.tif.
            client.Processing.ProcessPage(ProcessingClient.Class("TestInvoice"), page);

            Assert.Equal(Path.Combine(client.Batches.OutputDirectory, "Page_5.txt"), page.TextFile);
            Assert.Equal(Path.Combine(client.Batches.OutputDirectory, "Page_5.loc"), page.LocationFile);
            Assert.True(page.Tokens.ContainsKey("_DocumentContextID_"));
        }

        // The statistics count what the last scan produced.
        [Fact]
        public void StatisticsCountTheLastScan()
        {
            var client = new ProcessingClient(ProcessingClient.Class("TestInvoice"));
            client.StartScanning();
            client.ScanPages(1, 2, 3);
            client.StopScanning();
            client.WaitForCompletion();

            Assert.Equal(3, client.Processing.GetProcessedPages());
            Assert.Equal(2, client.Processing.GetProcessedDocuments());
            // The speed is only checked to be non-negative, because its value depends on timing.
            Assert.True(client.Processing.GetProcessingSpeed() >= 0);
            Assert.Equal(3, client.Completed.PagesProcessed);
            Assert.Equal(2, client.Completed.DocumentsCreated);
        }

        // The licence check stays in force: without a licence the processing service can't be built.
        [Fact]
        public void WithoutALicenceTheServiceCannotStart()
        {
            var events = new EventAggregator();
            // Everything but the event aggregator, batch manager, account service and licence
            // service is null; with the real licence service and no licence, the constructor
            // throws, and any exception type passes.
            Assert.ThrowsAny<Exception>(() => new ProcessingService(events, new BatchManager(events), null, null, null, null, new AccountService(null), null, new QuickFieldsLicenseService()));
        }
    }
}
