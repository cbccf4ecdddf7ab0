/*
 * Checks how captured documents are stored in the repository through StorageService and
 * DocumentStorer. Each test builds its own TestRepository. Its Capture method takes a name
 * pattern, a folder pattern, a template, field values, annotation XML and one text per page.
 * Options on repo.Storage.Options decide what happens on a name conflict, and how pages and fields
 * merge into an existing document. Results are read back from repo.Stored and repo.Errors, and
 * from the stored entries through a repository connection. Store failures come out in repo.Errors,
 * not as exceptions thrown to the caller. A wrapper around the data retriever checks that streams
 * handed over in reads of at most 100 bytes are still stored whole.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using Obnevio.QuickFields.BriviZo.Services;
using Obnevio.QuickFields.Configuration;
using Obnevio.QuickFields.Connection;
using Obnevio.QuickFields.Events;
using Obnevio.QuickFields.Models;
using Obnevio.QuickFields.ProcessingModule.Services;
using Obnevio.QuickFields.RepositoryAccess.Storage;
using Obnevio.QuickFields.Services;
using Obnevio.RepositoryAccess;
using Xunit;

using Document = Obnevio.QuickFields.Models.Document;

namespace Obnevio.QuickFields.Tests.Repository
{
    public class StorageTests
    {
        /// <summary>
        /// This is the first page's annotation. It is read back as a NoteAnnotation with the text
        /// Check total.
        /// </summary>
        private const string Note = "<Annotations><Annotation Type=\"8\" ZOrder=\"1\" Left=\"10\" Top=\"20\" Text=\"Check total\" KeepHistory=\"0\" Color=\"255\"><LfData Comment=\"c\" IsProtected=\"0\" IsPublic=\"1\" /></Annotation></Annotations>";

        // StorageService stores a captured document through DocumentStorer: folders, name tokens, template,
        // fields (a multi-value group with its rows), tags, image and text pages, an annotation; then it publishes
        // DocumentStoredEvent.
        [Fact]
        public async Task StoreAllWritesTheDocumentWithItsMetadataAndPages()
        {
            var repo = new TestRepository();
            // The %(Field.name) parts of the patterns are filled from the field values. With
            // Invoice Number 1001 and Vendor Acme, the entry lands at \Invoices\Acme\INV-1001.
            Document document = repo.Capture("INV-%(Field.Invoice Number)", @"\Invoices\%(Field.Vendor)", "Invoice",
                new Dictionary<string, object>
                {
                    { "Invoice Number", "1001" }, { "Vendor", "Acme" }, { "Amount", "12.50" },
                    { "Line Item", new object[] { "Bolts", "", "Nuts" } }, { "Line Amount", new decimal[] { 1m, 2m, 3m } },
                },
                Note, "page one", "page two");
            // The tag's name sits between _Tag. and the closing underscore. The token value
            // becomes the tag's comment.
            document.AddToken("_Tag.Approved_", "by test", true);
            // The geodata the scan engine sets.
            document.AddToken("_GeoData_", new byte[] { 1, 2 }, true);
            document.AddToken("_GeoText_", "Berlin", true);

            // StoreAll is the async path; the other tests call Store.
            await repo.Storage.StoreAll(new[] { document });

            Assert.Empty(repo.Errors);
            // Stored holds the same document instance that was passed in, not a copy.
            Assert.Same(document, Assert.Single(repo.Stored));
            Assert.NotNull(repo.Entry(@"\Invoices\Acme\INV-1001"));
            Assert.Equal(new byte[] { 1, 2 }, repo.Entry(@"\Invoices\Acme\INV-1001").GeoData);
            Assert.Equal("Berlin", repo.Entry(@"\Invoices\Acme\INV-1001").GeoText);
            using (var conn = repo.Connect())
            using (DocumentInfo stored = Obnevio.RepositoryAccess.Document.GetDocumentInfo(repo.Entry(@"\Invoices\Acme\INV-1001").Id, conn.ISession))
            {
                Assert.Equal("Invoice", stored.TemplateName);
                FieldValueCollection values = stored.GetFieldValues();
                // The string 12.50 comes back as the decimal 12.50.
                Assert.Equal(12.50m, values["Amount"]);
                Assert.Equal(new object[] { "Bolts", "Nuts" }, (object[])values["Line Item"]);
                // The empty middle value of Line Item is not stored, but the row numbers keep
                // their places: 1 and 3, not 1 and 2.
                Assert.Equal(new List<int> { 1, 3 }, values.GetFieldRowNumbers("Line Item"));
                Assert.Equal(new object[] { 1m, 2m, 3m }, (object[])values["Line Amount"]);
                IEntryTag tag = Assert.Single(stored.GetAssignedTags());
                Assert.Equal("by test", tag.Comment);
                // Each page text given to Capture becomes one page, so two texts give two pages.
                Assert.Equal(2, stored.PageCount);
                PageInfo first = stored.GetPageInfo(1);
                Assert.Equal("page one", first.ReadTextPagePart());
                Assert.True(first.HasPagePart(PagePart.Image));
                var note = Assert.IsType<NoteAnnotation>(Assert.Single(first.GetAnnotations()));
                Assert.Equal("Check total", note.Text);
                // The stored annotation records admin as its creator.
                Assert.Equal("admin", note.Creator.Value);
            }
        }

        // Name conflicts: by default a second document of the same name is made unique; with ReplaceExisting and
        // Version the existing one is replaced (pages overwritten, fields merged) and a version is added.
        [Fact]
        public void SameNameIsMadeUniqueOrReplacedUnderVersionControl()
        {
            var repo = new TestRepository();
            var fields = new Dictionary<string, object> { { "Invoice Number", "7" }, { "Notes", "first" } };
            repo.Storage.Store(repo.Capture("Doc", @"\In", "Invoice", fields, null, "old text"));
            repo.Storage.Store(repo.Capture("Doc", @"\In", "Invoice", fields, null, "second"));
            // With the default options, the second document named Doc is stored as Doc (2) instead
            // of replacing the first.
            Assert.NotNull(repo.Entry(@"\In\Doc (2)"));

            repo.Storage.Options.AutoRename = false;
            repo.Storage.Options.ReplaceExisting = true;
            repo.Storage.Options.Version = true;
            repo.Storage.Options.PageMergeAction = PageMergeAction.Replace;
            repo.Storage.Options.SingleValueFieldOverwriteOption = FieldOverwriteOption.Overwrite;
            // The incoming document has only Invoice Number 8 and one page, so Notes can only come
            // from the old document.
            repo.Storage.Store(repo.Capture("Doc", @"\In", "Invoice", new Dictionary<string, object> { { "Invoice Number", "8" } }, null, "new text"));

            Assert.Empty(repo.Errors);
            var entry = repo.Entry(@"\In\Doc");
            Assert.True(entry.IsVersioned);
            Assert.Equal(2, entry.Version);
            // PageMergeAction.Replace overwrote the single old page instead of adding a second
            // one.
            Assert.Single(entry.Pages);
            Assert.Equal("8", repo.Value(@"\In\Doc", "Invoice Number"));
            // A field the incoming document lacks keeps its old value, even under Overwrite.
            Assert.Equal("first", repo.Value(@"\In\Doc", "Notes"));
            // The folder still holds only Doc and Doc (2), so the replace added no new entry.
            Assert.Equal(2, repo.Store.GetChildren(repo.Entry(@"\In").Id).Count());
        }

        // Template and field merge rules when replacing: under KeepOldValueIfNotEmpty a filled value and every field
        // of the document's template count as present and are kept, other fields are filled; a template change with
        // AddIndependentFields keeps the old values the new template lacks.
        [Fact]
        public void ReplacingMergesTemplateAndFieldsByTheOverwriteRules()
        {
            var repo = new TestRepository();
            repo.Storage.Store(repo.Capture("Doc", @"\In", "Invoice", new Dictionary<string, object> { { "Invoice Number", "1" }, { "Vendor", "Acme" } }, null, "t"));
            repo.Storage.Options.AutoRename = false;
            repo.Storage.Options.ReplaceExisting = true;
            repo.Storage.Options.SingleValueFieldOverwriteOption = FieldOverwriteOption.KeepOldValueIfNotEmpty;
            repo.Storage.Store(repo.Capture("Doc", @"\In", "Invoice", new Dictionary<string, object> { { "Invoice Number", "2" }, { "Amount", "5" }, { "Notes", "n" } }, null, "t"));
            // The old value 1 is not empty, so the incoming 2 is dropped.
            Assert.Equal("1", repo.Value(@"\In\Doc", "Invoice Number"));
            // Amount stays null, not 5.
            Assert.Null(repo.Value(@"\In\Doc", "Amount"));
            Assert.Equal("n", repo.Value(@"\In\Doc", "Notes"));

            // From here on, a template change keeps the old fields that the new template lacks,
            // and filled values are overwritten.
            repo.Storage.Options.AddIndependentFields = true;
            repo.Storage.Options.SingleValueFieldOverwriteOption = FieldOverwriteOption.Overwrite;
            repo.Storage.Store(repo.Capture("Doc", @"\In", "Receipt", new Dictionary<string, object> { { "Region", "North" }, { "Notes", "extra" } }, null, "t"));

            Assert.Empty(repo.Errors);
            Assert.Equal("Receipt", repo.Entry(@"\In\Doc").TemplateName);
            Assert.Equal("North", repo.Value(@"\In\Doc", "Region"));
            // Vendor is kept from the first store, since the Receipt document does not carry it.
            Assert.Equal("Acme", repo.Value(@"\In\Doc", "Vendor"));
            // Under Overwrite the incoming extra replaces the earlier n.
            Assert.Equal("extra", repo.Value(@"\In\Doc", "Notes"));
        }

        // A replace that fails after the merge (a tag the repository lacks) is published as an error and leaves the
        // existing document in place.
        [Fact]
        public void AFailedReplaceKeepsTheExistingDocument()
        {
            var repo = new TestRepository();
            repo.Storage.Store(repo.Capture("Doc", @"\In", "Invoice", new Dictionary<string, object> { { "Invoice Number", "1" } }, null, "t"));
            repo.Storage.Options.AutoRename = false;
            repo.Storage.Options.ReplaceExisting = true;
            Document replacement = repo.Capture("Doc", @"\In", "Invoice", new Dictionary<string, object> { { "Invoice Number", "2" } }, null, "t");
            // The repository has no tag named Unknown, so the replace fails after the fields and
            // pages have been merged.
            replacement.AddToken("_Tag.Unknown_", "x", true);
            repo.Storage.Store(replacement);

            // Exactly one error is published, and its message names the missing tag.
            Assert.Contains("Unknown", Assert.Single(repo.Errors).Error.Message);
            Assert.NotNull(repo.Entry(@"\In\Doc"));
        }

        // Prepend puts the pages of every replacing document in front, not only those of the first one.
        [Fact]
        public void PrependPutsEachReplacingDocumentsPagesFirst()
        {
            var repo = new TestRepository();
            repo.Storage.Options.AutoRename = false;
            repo.Storage.Options.ReplaceExisting = true;
            repo.Storage.Options.PageMergeAction = PageMergeAction.Prepend;
            foreach (string text in new[] { "a", "b", "c" })
            {
                // Each store brings one page and prepends it, so after a, b and c the order is c,
                // b, a.
                repo.Storage.Store(repo.Capture("Doc", @"\In", "Invoice", new Dictionary<string, object> { { "Invoice Number", "1" } }, null, text));
            }

            Assert.Empty(repo.Errors);
            Assert.Equal(new[] { "c", "b", "a" }, StoredPageTexts(repo, @"\In\Doc"));
        }

        /// <summary>
        /// Reads the text part of every page in page order. Pages are numbered from 1.
        /// </summary>
        private static string[] StoredPageTexts(TestRepository repo, string path)
        {
            using (var conn = repo.Connect())
            using (DocumentInfo stored = Obnevio.RepositoryAccess.Document.GetDocumentInfo(repo.Entry(path).Id, conn.ISession))
            {
                return Enumerable.Range(1, stored.PageCount).Select(p => stored.GetPageInfo(p).ReadTextPagePart()).ToArray();
            }
        }

        // Replace overwrites the old pages in place and appends the incoming pages past the old last page.
        [Fact]
        public void ReplaceOverwritesTheOldPagesAndAppendsTheRest()
        {
            var repo = new TestRepository();
            repo.Storage.Options.AutoRename = false;
            repo.Storage.Options.ReplaceExisting = true;
            repo.Storage.Options.PageMergeAction = PageMergeAction.Replace;
            repo.Storage.Store(repo.Capture("Doc", @"\In", "Invoice", new Dictionary<string, object> { { "Invoice Number", "1" } }, null, "a"));
            // The incoming b overwrites old page 1, and c lands past the old last page.
            repo.Storage.Store(repo.Capture("Doc", @"\In", "Invoice", new Dictionary<string, object> { { "Invoice Number", "1" } }, null, "b", "c"));

            Assert.Empty(repo.Errors);
            Assert.Equal(new[] { "b", "c" }, StoredPageTexts(repo, @"\In\Doc"));
        }

        // A class whose post-processes run at store: they run (through the post-processing service, on whole
        // documents) on the document before it is stored; it comes out named by its class.
        [Fact]
        public void PostProcessesRunWhenTheDocumentIsStored()
        {
            var repo = new TestRepository();
            // A unique temporary root keeps this BatchManager's files apart from other runs.
            var batches = new BatchManager(repo.Events) { RootDirectory = Path.Combine(Path.GetTempPath(), "qf-repository-tests", Guid.NewGuid().ToString("N")) };
            // This StorageService gets a factory that creates the post-processing service, unlike
            // repo.Storage.
            var storage = new StorageService(repo.Manager, repo.Events, () => new DocumentProcessingService(repo.Events, batches));
            var invoices = new DocumentClassConfiguration(new ConfigurationItem { Name = "Invoices" })
            {
                HasPostProcesses = true,
                RunPostProcessesAtStore = true,
                DocumentProcessses = "<Processes><Process Name=\"Test\">x</Process></Processes>",
                DocumentProperties = { DocumentName = "Processed", FolderPath = @"\In" }
            };
            // Publishing the class on repo.Events makes it known before the store; its
            // DocumentName Processed gives the stored name.
            repo.Events.GetEvent<ConfigurationDataLoadedEvent>().Publish(new ConfigurationDataLoadedEventArgs(invoices));
            Document document = repo.Capture("Doc", @"\In", null, null, null, "t");
            document.Pages[0].ID = "Page_1";

            storage.Store(document);

            Assert.Empty(repo.Errors);
            Assert.NotNull(repo.Entry(@"\In\Processed"));
            // Only the processed name exists, so the name Doc from capture was not stored as well.
            Assert.Null(repo.Entry(@"\In\Doc"));
        }

        // Errors are published, not thrown: a required field left empty (the half-made document is removed) and a
        // class without a connection.
        [Fact]
        public void FailuresArePublishedAsStoreErrors()
        {
            var repo = new TestRepository();
            // The required Invoice Number is empty, so the store fails and the partly written
            // entry is removed.
            repo.Storage.Store(repo.Capture("NoNumber", @"\In", "Invoice", new Dictionary<string, object> { { "Invoice Number", "" } }, null, "t"));
            Document unknown = repo.Capture("Other", @"\In", null, null, null, "t");
            // No connection is mapped to the class Unmapped, and the error message names it.
            unknown.DocumentClassConfiguration.Name = "Unmapped";
            repo.Storage.Store(unknown);

            Assert.Empty(repo.Stored);
            // The errors come in store order, which the index-based assertions below rely on.
            Assert.Equal(2, repo.Errors.Count);
            Assert.Contains("'Invoice Number' is a required field", repo.Errors[0].Error.Message);
            Assert.Null(repo.Entry(@"\In\NoNumber"));
            Assert.Contains("Unmapped", repo.Errors[1].Error.Message);
        }

        // Sources that hand their data over in short reads are still stored whole: the electronic file, the page
        // image and the page text.
        [Fact]
        public void ShortReadsStoreTheWholeFileImageAndText()
        {
            var repo = new TestRepository();
            // "page text " is 10 characters, so the text is 300 characters long, which takes three
            // reads of 100.
            string text = string.Concat(Enumerable.Repeat("page text ", 30));
            // The cast to byte wraps values 256 to 299 around to 0 to 43, so the 300 bytes are not
            // all distinct.
            byte[] data = Enumerable.Range(0, 300).Select(i => (byte)i).ToArray();
            Document document = repo.Capture("Doc", @"\In", "Invoice", new Dictionary<string, object> { { "Invoice Number", "1" } }, null, text);
            // The electronic file is written next to the page's text file, with a pdf extension.
            document.ElectronicDocumentFile = Path.ChangeExtension(document.Pages[0].TextFile, "pdf");
            File.WriteAllBytes(document.ElectronicDocumentFile, data);
            File.WriteAllBytes(document.Pages[0].ImageFile, data);

            using (var conn = repo.Connect())
            {
                // DocumentStorer is called directly so that it reads through ShortReads. The async
                // Store is waited on, and the connection stays open for the checks.
                new DocumentStorer(repo.Storage.Options, conn).Store(new ShortReads(new DocumentDataRetriever(document))).GetAwaiter().GetResult();
                int id = repo.Entry(@"\In\Doc").Id;
                // The stored electronic file must hold all 300 bytes, so every short read was
                // taken.
                Assert.Equal(data, File.ReadAllBytes(repo.Store.EdocPath(id)));
                using (DocumentInfo stored = Obnevio.RepositoryAccess.Document.GetDocumentInfo(id, conn.ISession))
                {
                    Assert.Equal(text, stored.GetPageInfo(1).ReadTextPagePart());
                    Assert.Equal(data, File.ReadAllBytes(repo.Store.PagePartPath(stored.GetPageInfo(1).PageId, "Image")));
                }
            }
        }

        /// <summary>The document as the storer reads it, each stream giving at most 100 bytes a read.</summary>
        private sealed class ShortReads : IDocumentDataRetriever
        {
            private readonly IDocumentDataRetriever document;

            public ShortReads(IDocumentDataRetriever document) { this.document = document; }

            public object DataProvider => document.DataProvider;
            public string DocumentName => document.DocumentName;
            public string DocumentClass => document.DocumentClass;
            public string BatchId => document.BatchId;
            public string Session => document.Session;
            public string Extension => document.Extension;
            public string Template => document.Template;
            public string FolderPath => document.FolderPath;
            public string Volume => document.Volume;
            public bool IsElectronicDocument => document.IsElectronicDocument;
            public int PageCount => document.PageCount;
            public string Comment => document.Comment;
            public byte[] GeoData => document.GeoData;
            public string GeoText => document.GeoText;
            public IEnumerable<KeyValuePair<string, object>> FieldValues => document.FieldValues;
            public IEnumerable<KeyValuePair<string, string>> Tags => document.Tags;
            public Stream GetElectronicFile() => Short(document.GetElectronicFile());
            public Stream GetImageStream(int pageNumber) => Short(document.GetImageStream(pageNumber));
            public Stream GetTextStream(int pageNumber) => Short(document.GetTextStream(pageNumber));
            public Stream GetLocationsStream(int pageNumber) => Short(document.GetLocationsStream(pageNumber));
            public IEnumerable<global::Obnevio.QuickFields.Connection.Models.Rest.Annotation> GetAnnotations(int pageNumber) => document.GetAnnotations(pageNumber);
            public string GetAnnotationsXml(int pageNumber) => document.GetAnnotationsXml(pageNumber);
            public IEnumerable<global::Obnevio.QuickFields.Connection.Models.Rest.Message> GetDocumentMessages() => document.GetDocumentMessages();
            public bool HasText(int pageNumber) => document.HasText(pageNumber);
            public bool HasImage(int pageNumber) => document.HasImage(pageNumber);
            public bool HasAnnotations(int pageNumber, out bool isXml) => document.HasAnnotations(pageNumber, out isXml);

            /// <summary>
            /// Copies the whole source into memory and disposes the source before returning. The
            /// storer then gets a stream that owns its bytes, with reads cut to 100 by
            /// SessionClientTests.ShortReadStream.
            /// </summary>
            private static Stream Short(Stream stream)
            {
                using (stream)
                {
                    var copy = new MemoryStream();
                    stream.CopyTo(copy);
                    return new Rest.SessionClientTests.ShortReadStream(copy.ToArray());
                }
            }
        }
    }
}
