using System;
using System.Collections.Generic;
using System.Linq;
using Obnevio.QuickFields.ExceptionHandling;
using Obnevio.QuickFields.Interfaces;
using Obnevio.QuickFields.Models;

namespace Obnevio.QuickFields.DocumentModule.Services
{
    /// <inheritdoc cref="Obnevio.QuickFields.Interfaces.IDocumentSelectionService"/>
    public class DocumentSelectionService : IDocumentSelectionService
    {
        /// <inheritdoc cref="Obnevio.QuickFields.Interfaces.IDocumentSelectionService.DocumentSelectionChanged"/>
        public event EventHandler<DocumentSelectionEventArgs> DocumentSelectionChanged;

        /// <inheritdoc cref="Obnevio.QuickFields.Interfaces.IDocumentSelectionService.PageSelectionChanged"/>
        public event EventHandler<PageSelectionEventArgs> PageSelectionChanged;

        /// <inheritdoc cref="Obnevio.QuickFields.Interfaces.IDocumentSelectionService.SelectedDocuments"/>
        public IEnumerable<Document> SelectedDocuments => currentlySelectedDocuments;

        /// <inheritdoc cref="Obnevio.QuickFields.Interfaces.IDocumentSelectionService.SelectedDocumentsCount"/>
        public int SelectedDocumentsCount => currentlySelectedDocuments.Count;

        /// <inheritdoc cref="Obnevio.QuickFields.Interfaces.IDocumentSelectionService.DocumentWithSelectedPages"/>
        public Document DocumentWithSelectedPages => documentWithSelectedPages;

        /// <inheritdoc cref="Obnevio.QuickFields.Interfaces.IDocumentSelectionService.SelectedPages"/>
        public IEnumerable<Page> SelectedPages => currentlySelectedPages;

        /// <inheritdoc cref="Obnevio.QuickFields.Interfaces.IDocumentSelectionService.SelectedPagesCount"/>
        public int SelectedPagesCount => currentlySelectedPages.Count;

        /// <summary>
        /// Selection matching uses the Document's equality. ReplaceDocumentReference swaps in
        /// refreshed objects so that later lookups still find them.
        /// </summary>
        private HashSet<Document> currentlySelectedDocuments = new HashSet<Document>();

        private HashSet<Page> currentlySelectedPages = new HashSet<Page>();

        private Document documentWithSelectedPages;



        /// <inheritdoc cref="Obnevio.QuickFields.Interfaces.IDocumentSelectionService.SelectDocuments(IEnumerable{Document}, string)"/>
        public void SelectDocuments(IEnumerable<Document> documentsToSelect, string source)
        {
            try
            {
                HashSet<Document> docsToSelect =
                    documentsToSelect != null
                    ? new HashSet<Document>(documentsToSelect)
                    : new HashSet<Document>();
                // The events fire only when the set of documents actually differs. Passing the
                // same documents, in any order, does nothing.
                if (!docsToSelect.HasSameContents(currentlySelectedDocuments))
                {
                    // This keeps the previous set object. The field is reassigned to a new set
                    // rather than modified in place, so the old set still holds the previous
                    // selection for the event.
                    IEnumerable<Document> oldDocuments = currentlySelectedDocuments;
                    HashSet<Document> newlySelectedDocuments = new HashSet<Document>();
                    foreach (Document doc in docsToSelect)
                    {
                        if (!currentlySelectedDocuments.Contains(doc))
                            newlySelectedDocuments.Add(doc);
                    }
                    currentlySelectedDocuments = docsToSelect;
                    if (this.DocumentSelectionChanged != null)
                        DocumentSelectionChanged(this, new DocumentSelectionEventArgs(currentlySelectedDocuments, oldDocuments, newlySelectedDocuments, source));

                    // Also update the selected pages, since unfortunately the old architecture doesn't communicate it correctly.
                    Document docWithSelectedPages = this.documentWithSelectedPages;
                    IEnumerable<Page> oldSelectedPages = currentlySelectedPages;
                    // With exactly one document selected, the first page of that document becomes
                    // the selected page, or no page if the document has no pages. Any other count
                    // clears the page selection.
                    if (currentlySelectedDocuments.Count == 1)
                    {
                        // This matches previous behavior (might not handle multiple doc selection).
                        HashSet<Page> pagesToSelect = new HashSet<Page>();
                        if (currentlySelectedDocuments.First().Pages.Count > 0)
                        {
                            pagesToSelect.Add(currentlySelectedDocuments.First().Pages[0]);
                        }
                        documentWithSelectedPages = currentlySelectedDocuments.First();
                        currentlySelectedPages = pagesToSelect;
                    }
                    else
                    {
                        documentWithSelectedPages = null;
                        currentlySelectedPages = new HashSet<Page>();
                    }

                    // PageSelectionChanged is raised even when the page selection itself has not
                    // changed, because any document change resets it.
                    if (this.PageSelectionChanged != null)
                        PageSelectionChanged(this, new PageSelectionEventArgs(documentWithSelectedPages, currentlySelectedPages, docWithSelectedPages, oldSelectedPages, source));
                }
            }
            catch (Exception ex)
            {
                ex.HandleApplicationException();
            }
        }

        /// <inheritdoc cref="Obnevio.QuickFields.Interfaces.IDocumentSelectionService.SelectPages(Document, IEnumerable{Page}, string)"/>
        public void SelectPages(Document document, IEnumerable<Page> pagesToSelect, string source)
        {
            try
            {
                List<Page> pgsToSelect =
                    pagesToSelect != null
                    ? new List<Page>(pagesToSelect)
                    : new List<Page>();
                // A change in the document alone, with the same pages, still counts as a change.
                if (document != documentWithSelectedPages || !pgsToSelect.HasSameContents(currentlySelectedPages))
                {
                    // If documents selection changed, also select the document.
                    // Note: this won't work in every case since we don't check whether the document being selected with the pages is already selected.
                    if (currentlySelectedDocuments.Count != 1 || currentlySelectedDocuments.First() != document)
                    {
                        IEnumerable<Document> oldSelectedDocuments = currentlySelectedDocuments;
                        // The old set is replaced instead of cleared, so the event can report both
                        // the old and the new sets. Passing a null document leaves no documents
                        // selected.
                        currentlySelectedDocuments = new HashSet<Document>();
                        if (document != null)
                        {
                            currentlySelectedDocuments.Add(document);
                        }

                        if (DocumentSelectionChanged != null)
                            DocumentSelectionChanged(this, new DocumentSelectionEventArgs(currentlySelectedDocuments, oldSelectedDocuments, currentlySelectedDocuments, source));
                    }

                    Document oldDocWithSelectedPage = documentWithSelectedPages;
                    documentWithSelectedPages = document;
                    IEnumerable<Page> oldSelectedPages = currentlySelectedPages;
                    // The new pages are copied again from the original enumerable into a set, so
                    // duplicate pages collapse to one.
                    currentlySelectedPages =
                        pagesToSelect != null
                        ? new HashSet<Page>(pagesToSelect)
                        : new HashSet<Page>();

                    if (PageSelectionChanged != null)
                        PageSelectionChanged(this, new PageSelectionEventArgs(documentWithSelectedPages, currentlySelectedPages, oldDocWithSelectedPage, oldSelectedPages, source));
                }
            }
            catch (Exception ex)
            {
                ex.HandleApplicationException();
            }
        }

        /// <inheritdoc cref="Obnevio.QuickFields.Interfaces.IDocumentSelectionService.ReplaceDocumentReference(Document, Document)"/>
        public void ReplaceDocumentReference(Document oldDocument, Document newDocument)
        {
            // This is usually called for a refresh operation, in which the old Document and new Document are the same document in the database.
            // We need to update this class with the new document object so comparisons work correctly (reference comparison).
            // We also need to ensure none of the selected pages are out of bounds (if for example a user refreshes while viewing the last page of a document which is somehow changed, and the last page is removed).

            if (documentWithSelectedPages == oldDocument)
            {
                // When the selected document is replaced, the page selection goes back to the
                // first page of the new document. This happens even when the old selection is
                // still within bounds.
                documentWithSelectedPages = newDocument;

                // This clears the page set in place and raises no PageSelectionChanged event. A
                // set handed out earlier in event arguments will also appear empty after this.
                currentlySelectedPages.Clear();
                if (newDocument.PageCount > 0)
                    currentlySelectedPages.Add(newDocument.Pages[0]);
            }
            // Both this step and the page step modify the selection without raising
            // DocumentSelectionChanged.
            if (currentlySelectedDocuments.Contains(oldDocument))
            {
                currentlySelectedDocuments.Remove(oldDocument);
                currentlySelectedDocuments.Add(newDocument);
            }
        }
    }
}
