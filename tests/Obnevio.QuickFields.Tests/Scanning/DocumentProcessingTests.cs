/*
 * Queues two two-page documents of a class that has post-processes on DocumentProcessingService
 * and collects the documents it publishes through DocumentCreatedEvent. The service, the batch
 * manager and the subscriber share one EventAggregator. A CountdownEvent set to 2, signalled once
 * per published document, lets the test wait for both. The assertions then check order, ID, name,
 * class, page count and review status of what comes back.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using Microsoft.Practices.Prism.PubSubEvents;
using Obnevio.QuickFields.Configuration;
using Obnevio.QuickFields.Events;
using Obnevio.QuickFields.Models;
using Obnevio.QuickFields.ProcessingModule.Services;
using Obnevio.QuickFields.Services;
using Xunit;

namespace Obnevio.QuickFields.Tests.Scanning
{
    /// <summary>
    /// Documents whose class has post-processes are queued after capture, run through the
    /// runtime (its test engine) and then handed on as created documents, in the order they came.
    /// </summary>
    public class DocumentProcessingTests : IDisposable
    {
        private readonly string root = Path.Combine(Path.GetTempPath(), "qf-scanning-" + Guid.NewGuid().ToString("N"));

        public void Dispose()
        {
            try { Directory.Delete(root, true); } catch (IOException) { }
        }

        [Fact]
        public void QueuedDocumentsRunTheirPostProcessesAndAreHandedOn()
        {
            var events = new EventAggregator();
            // The service publishes on the same aggregator the test subscribes to, and the batch
            // manager supplies the batch ID and output folder used for the pages.
            var batches = new BatchManager(events) { RootDirectory = root };
            var service = new DocumentProcessingService(events, batches);
            var created = new List<Document>();
            var done = new CountdownEvent(2);
            // Published documents can arrive on the service's own thread, so the list is locked.
            // The second argument keeps a strong reference to the handler so it is not dropped as
            // a weak subscription.
            events.GetEvent<DocumentCreatedEvent>().Subscribe(a => { lock (created) created.Add(a.Document); done.Signal(); }, true);

            var config = new DocumentClassConfiguration(new ConfigurationItem("Invoice", null, "DocumentClass_1", ConfigurationType.DocumentClass, null, DateTime.UtcNow))
            {
                HasPostProcesses = true,
                DocumentProperties = { DocumentName = "Invoice" },
                DocumentProcessses = "<Processes><Process Name=\"Test\">x</Process></Processes>",
                IdentificationProcesses = "<Processes><Process Name=\"Identification_Test\">x</Process></Processes>"
            };
            foreach (string id in new[] { "first", "second" })
            {
                Document document = Document.CreateDocument(batches.CurrentBatchID, id);
                document.Name = "Invoice " + id;
                document.DocumentClassConfiguration = config.Configuration;
                document.Status = DocumentReviewState.NeedsReview;
                // Only even page numbers, 2 and 4, are used; with identification left out the
                // pages are not split, so each document returns with both pages.
                foreach (int number in new[] { 2, 4 })
                {
                    string image = Path.Combine(batches.OutputDirectory, id + number + ".tif");
                    // Each page gets a real image file in the batch's output folder for the
                    // runtime to read.
                    File.WriteAllBytes(image, new byte[] { 1 });
                    document.Pages.Add(new Page { ID = "Page_" + number, BatchID = batches.CurrentBatchID, ImageFile = image, PageNumber = number });
                }
                // Documents are queued in the order "first", "second", and the assertion below
                // expects them back in that order.
                service.AddToPostProcessingQueue(config, document);
            }

            // The wait is bounded at 60 seconds and fails with the message instead of hanging the
            // run.
            Assert.True(done.Wait(TimeSpan.FromSeconds(60)), "The queued documents were not handed on.");
            // Identification is left out (even pages would not match it): each document comes back whole, named by its class.
            Assert.Equal(new[] { "first:Invoice:Invoice:2", "second:Invoice:Invoice:2" },
                created.Select(d => d.ID + ":" + d.Name + ":" + d.DocumentClass + ":" + d.Pages.Count));
            Assert.All(created, d => Assert.Equal(DocumentReviewState.NeedsReview, d.Status));
        }
    }
}
