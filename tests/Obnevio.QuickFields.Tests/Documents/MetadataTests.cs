using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using Obnevio.QuickFields.BriviZo.Services;
using Obnevio.QuickFields.DocumentModule.ViewModels;
using Obnevio.QuickFields.Events;
using Obnevio.QuickFields.Models;
using Obnevio.QuickFields.Tests.Repository;
using Xunit;

namespace Obnevio.QuickFields.Tests.Documents
{
    /// <summary>
    /// The metadata pane of the selected documents, through 012's services on a repository of the
    /// repository stand-in: tags and renaming.
    /// </summary>
    public class MetadataTests
    {
        /// <summary>
        /// What the metadata view model does when the selection changes (its delayed lookup of the
        /// class's connection included): the shared info gets the documents, Loading, then the
        /// connection of their common class and SingleConnection.
        /// </summary>
        private static async Task SelectAsync(SharedMetadataConnectionInfo shared, params Document[] documents)
        {
            shared.Documents = new ReadOnlyCollection<Document>(documents);
            shared.ConnectionID = null;
            shared.ConnectionIDStatus = ConnectionIDStatus.Loading;
            bool multiple;
            string documentClass = shared.GetCommonDocumentClass(documents, out multiple);
            shared.ConnectionID = await shared.GetConnectionIDAsync(documentClass);
            shared.ConnectionIDStatus = ConnectionIDStatus.SingleConnection;
        }

        // The tags of two selected documents load for their one connection; "assign to all",
        // add and delete write the _Tag tokens of every selected document and save them.
        [Fact]
        public async Task TagsLoadForOneConnectionAndAreWrittenToEveryDocument()
        {
            using (var client = new DocumentsClient())
            {
                var repo = new TestRepository();
                var shared = new SharedMetadataConnectionInfo(client.Configuration, client.Events, repo.Manager);
                var tags = new DocumentTagsViewModel(new TagsService(repo.Manager), repo.Manager, client.Configuration, client.Events) { SharedInfo = shared };
                Document first = client.Capture("Invoice 1", null, "page");
                Document second = client.Capture("Invoice 2", null, "page");
                first.AddToken("_Tag.Approved_", "checked by AB", true);

                await SelectAsync(shared, first, second);
                Assert.True(tags.HasConnection);
                await tags.Tags.Task;
                await tags.AllTags.Task;
                TagViewModel approved = Assert.Single(tags.Tags.Result);
                Assert.Equal("Approved", approved.Name);
                Assert.False(approved.IsAssignedToAllDocuments);
                Assert.Equal(new[] { "Confidential" }, tags.AvailableTags.Select(t => t.Name));

                client.Updates.Clear();
                approved.AssignToAllDocumentsCommand.Execute();
                Assert.NotNull(second.Tags.GetTag("Approved"));
                Assert.True(approved.IsAssignedToAllDocuments);
                Assert.Equal(2, client.Updates.Count(u => u.Changes == DocumentChanges.Tag && u.NeedsSave));

                tags.TagToAdd = tags.AvailableTags.Single();
                tags.AddTagCommand.Execute();
                Assert.All(new[] { first, second }, d => Assert.NotNull(d.Tags.GetTag("Confidential")));
                Assert.Empty(tags.AvailableTags);

                approved.DeleteCommand.Execute();
                Assert.All(new[] { first, second }, d => Assert.Null(d.Tags.GetTag("Approved")));
                Assert.Equal(new[] { "Confidential" }, tags.Tags.Result.Select(t => t.Name));
                Assert.Equal(new[] { "Confidential" }, client.LoadStored(second).Tags.Select(t => t.Name));
            }
        }
    
        // Renaming the one selected document (F2 / rename): an invalid name shows errors and is
        // not accepted; a valid one renames the document, which the local store saves.
        [Fact]
        public void RenameValidatesAndSavesTheNewName()
        {
            using (var client = new DocumentsClient())
            {
                var repo = new TestRepository();
                var metadata = new DocumentMetadataViewModel(client.Events, client.Selection, client.Validation, repo.Manager, client.Configuration, client.Application);
                Document document = client.Capture("Invoice 1", null, "page");
                Document other = client.Capture("Invoice 2", null, "page");

                client.Selection.SelectDocuments(new[] { document, other }, "DocumentList");
                Assert.False(metadata.RenameDocumentCommand.CanExecute());
                client.Selection.SelectDocuments(new[] { document }, "DocumentList");
                Assert.True(metadata.RenameDocumentCommand.CanExecute());

                metadata.RenameDocumentCommand.Execute();
                Assert.Equal("Invoice 1", metadata.NewDocumentName);
                metadata.NewDocumentName = @"Invoice\7";
                Assert.True(metadata.DocumentNameHasErrors);
                Assert.False(metadata.AcceptNewNameCommand.CanExecute());
                metadata.NewDocumentName = "   ";
                Assert.True(metadata.DocumentNameHasErrors);

                metadata.NewDocumentName = "Invoice 7";
                Assert.False(metadata.DocumentNameHasErrors);
                metadata.AcceptNewNameCommand.Execute();
                Assert.Equal("Invoice 7", document.Name);
                Assert.Contains(client.Updates, u => u.Document == document && u.Changes.HasFlag(DocumentChanges.Name));
                Assert.Equal("Invoice 7", client.LoadStored(document).Name);
            }
        }
    }
}
