/*
 * Each test builds a DocumentsClient, which installs a synchronization context that runs posted
 * work at once and wires the document services to one event aggregator, and captures documents
 * through it; every capture publishes DocumentCreatedEvent, after which the tests expect a .qfd
 * file in the batch's documents folder. The tests then call the selection and validation services
 * directly or publish DocumentUpdatedEvent and DocumentStoredEvent. Finally they check the raised
 * events, the validation errors and what the local store writes, deletes or loads back.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.Serialization;
using System.Runtime.Serialization.Formatters.Binary;
using Obnevio.QuickFields.Configuration;
using Obnevio.QuickFields.Events;
using Obnevio.QuickFields.Interfaces;
using Obnevio.QuickFields.Models;
using Xunit;

namespace Obnevio.QuickFields.Tests.Documents
{
    /// <summary>
    /// The document module's services as the views use them: selection, validation on
    /// update, and the local store.
    /// </summary>
    public class ServicesTests
    {
        [Fact]
        public void SelectionReportsWhatChanged()
        {
            using (var client = new DocumentsClient())
            {
                Document first = client.Capture("Invoice 1", null, "a", "b");
                Document second = client.Capture("Invoice 2", null, "c");
                var documentEvents = new List<DocumentSelectionEventArgs>();
                var pageEvents = new List<PageSelectionEventArgs>();
                client.Selection.DocumentSelectionChanged += (s, e) => documentEvents.Add(e);
                client.Selection.PageSelectionChanged += (s, e) => pageEvents.Add(e);

                // The third call repeats the selection of the second, and the test expects it to
                // raise no event, so only two events arrive; the second event has no added items
                // because that document was already selected.
                client.Selection.SelectDocuments(new[] { first, second }, "DocumentList");
                client.Selection.SelectDocuments(new[] { second }, "DocumentList");
                client.Selection.SelectDocuments(new[] { second }, "DocumentList");
                Assert.Equal(2, documentEvents.Count);
                Assert.Equal(new[] { first, second }, documentEvents[1].PreviousDocuments);
                Assert.Empty(documentEvents[1].AddedItems);
                Assert.Equal(new[] { second }, client.Selection.SelectedDocuments);

                // A reprocessed document replaces the old object in the selection.
                var replacement = (Document)second.Clone();
                // The clone is a distinct object with the same content, and Assert.Same checks
                // that the selection now holds exactly that instance.
                client.Selection.ReplaceDocumentReference(second, replacement);
                Assert.Same(replacement, client.Selection.SelectedDocuments.Single());

                // Skip(1) leaves only the second page of the first document, so the last page
                // event must report that page alone.
                client.Selection.SelectPages(first, first.Pages.Skip(1), "Thumbnails");
                Assert.Same(first, client.Selection.DocumentWithSelectedPages);
                Assert.Equal(new[] { first.Pages[1] }, pageEvents.Last().SelectedPages);
            }
        }

        [Fact]
        public void NameAndPathAreValidatedOnUpdateAndTheStoreFollowsTheDocument()
        {
            using (var client = new DocumentsClient())
            {
                Document document = client.Capture("Invoice 1", null, "a");
                string file = client.StoredFile(document);
                Assert.True(File.Exists(file));

                document.Name = " ";
                // The last argument marks the update as one that needs saving, so the blank name
                // is written to the store even though validation gives it error 900.
                client.Events.GetEvent<DocumentUpdatedEvent>().Publish(new DocumentUpdatedEventArgs(document, DocumentChanges.Name, null, true));
                DocumentError blank = Assert.Single(document.ValidationErrors);
                Assert.Equal(900, blank.ErrorCode);
                Assert.Equal("NameValidation", blank.Source);
                Assert.Contains(client.Updates, u => u.Changes == DocumentChanges.Validation && u.Document == document);
                Assert.Equal(" ", client.LoadStored(document).Name);

                document.Name = @"Invoice\1";
                // This update is not saved; a backslash in the name gives the single error 903,
                // and restoring a valid name in the next update empties the validation errors.
                client.Events.GetEvent<DocumentUpdatedEvent>().Publish(new DocumentUpdatedEventArgs(document, DocumentChanges.Name, null, false));
                Assert.Equal(903, Assert.Single(document.ValidationErrors).ErrorCode);
                document.Name = "Invoice 1";
                client.Events.GetEvent<DocumentUpdatedEvent>().Publish(new DocumentUpdatedEventArgs(document, DocumentChanges.Name, null, false));
                Assert.Empty(document.ValidationErrors);

                // The null-conditional accepts either null or an empty result for a valid path; a
                // path holding a %(Field.Year) placeholder passes, while a ".." part and the empty
                // segment between two backslashes are rejected.
                Assert.Null(client.Validation.ValidateDocumentPath(@"\Invoices\%(Field.Year)")?.FirstOrDefault());
                Assert.NotEmpty(client.Validation.ValidateDocumentPathPart(".."));
                Assert.NotEmpty(client.Validation.ValidateDocumentPath(@"\Invoices\\2024"));

                // Revalidating the fields replaces their errors: one while the field is blank, none once filled.
                var definitions = new[] { new FieldDefinition { Name = "Total", IsRequired = true } };
                // Validating twice with the required field still blank leaves one error, code 950,
                // so each call replaces the field errors rather than adding to them.
                client.Validation.Validate(document, definitions, null);
                client.Validation.Validate(document, definitions, null);
                Assert.Equal(950, Assert.Single(document.ValidationErrors).ErrorCode);
                document.SetFieldValue("Total", "12");
                client.Validation.Validate(document, definitions, null);
                Assert.Empty(document.ValidationErrors);

                // A stored document leaves the local store.
                var removed = new List<Document>();
                client.Events.GetEvent<DocumentRemovedEvent>().Subscribe(removed.Add, true);
                // The event's payload is the document itself; the store deletes its file and
                // publishes DocumentRemovedEvent with that same instance.
                client.Events.GetEvent<DocumentStoredEvent>().Publish(document);
                Assert.False(File.Exists(file));
                Assert.Same(document, Assert.Single(removed));
            }
        }

        // The store loads back what it saved; a file in its folder that holds no document is refused.
        [Fact]
        public void StoreLoadsItsDocumentsAndRefusesOtherFiles()
        {
            using (var client = new DocumentsClient())
            {
                Document document = client.Capture("Invoice 1", new[] { new DocumentError("Read", false, "OCR", 1, 1) }, "a", "b");
                document.SetFieldValue("Customer", "A-1");
                // Assert.Equal compares the elements of object arrays with their types, so a
                // decimal, a long, a DateTime and a bool must each come back as the same type, not
                // only as an equal-looking value.
                document.SetFieldValue("Lines", new List<object> { "x", 2m, 3L, new DateTime(2024, 5, 1), true });
                document.SetFieldValue("Scan", new byte[] { 1, 2 });
                document.SetFieldVerification("Customer", false);
                document.AddToken("_Tag.Paid_", "yes", true);
                document.Pages[1].AddToken("Barcodes", new List<string> { "123" }, true);
                document.SessionConfiguration = new ConfigurationItem("Session", null, "s", ConfigurationType.Session, null, DateTime.UtcNow) { LastAccessed = DateTime.UtcNow };
                document.Status = DocumentReviewState.NeedsReview;
                client.Validation.Validate(document, new[] { new FieldDefinition { Name = "Total", IsRequired = true } }, null);
                // This saved update writes the document, with its fields, tags, page tokens,
                // errors, session and validation error, to the store before it is loaded back.
                client.Events.GetEvent<DocumentUpdatedEvent>().Publish(new DocumentUpdatedEventArgs(document, DocumentChanges.Fields, null, true));

                // LoadAtStart calls the store's private LoadDocument through reflection, the same
                // load the program runs at its start.
                Document loaded = client.LoadAtStart(client.StoredFile(document));
                Assert.Equal(new object[] { "x", 2m, 3L, new DateTime(2024, 5, 1), true }, (List<object>)loaded.GetFieldValue("Lines"));
                Assert.False(loaded.Fields.Single(f => f.Name == "Customer").IsVerified);
                Assert.Equal("Paid", loaded.Tags.Single().Name);
                Assert.Equal("123", ((List<string>)loaded.Pages[1].Tokens["Barcodes"]).Single());
                Assert.Equal("Read", loaded.Errors.Single().Message);
                Assert.Equal(950, loaded.ValidationErrors.Single().ErrorCode);
                Assert.Equal("Session", loaded.SessionConfiguration.Name);

                string other = Path.Combine(Path.GetDirectoryName(client.StoredFile(document)), "other.qfd");
                using (Stream stream = File.Create(other))
                {
                    // A Hashtable is valid binary-serialized data but not a Document, so the load
                    // must refuse it; reflection wraps that SerializationException in a
                    // TargetInvocationException, which the assertion unwraps.
                    new BinaryFormatter().Serialize(stream, new Hashtable { { "Name", "Invoice 2" } });
                }
                Assert.IsType<SerializationException>(Assert.Throws<TargetInvocationException>(() => client.LoadAtStart(other)).InnerException);
            }
        }
    }
}
