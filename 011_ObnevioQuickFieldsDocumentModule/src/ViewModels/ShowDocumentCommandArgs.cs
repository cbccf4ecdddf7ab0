using System;

namespace Obnevio.QuickFields.DocumentModule.ViewModels
{
    /// <summary>
    /// Represents the arguments for the ShowDocumentCommand.
    /// </summary>
    internal class ShowDocumentCommandArgs
    {
        /// <summary>
        /// The document to display.
        /// </summary>
        public DocumentViewModel Document { get; private set; }

        /// <summary>
        /// The page number to display.
        /// </summary>
        public int PageNumber { get; private set; }

        /// <summary>
        /// Whether to call 
        /// <see cref="Obnevio.QuickFields.ClientUtilities.IDocumentViewer.ShowDocument(Guid, string, short, int, int)"/>. This needs to be done when changing documents.
        /// </summary>
        public bool RefreshDocument { get; private set; }

        /// <summary>
        /// Whether to call
        /// <see cref="Obnevio.QuickFields.ClientUtilities.IDocumentViewer.ChangePage(int, int)"/>. This needs to be done when changing pages.
        /// </summary>
        public bool RefreshPage { get; private set; }

        /// <summary>
        /// Whether to preserve the current view and not scroll to zoom or other items. This needs to be done when zooming.
        /// </summary>
        public bool IsZooming { get; private set; }

        /// <summary>
        /// The rotation in degrees (0, 90, 180, 270).
        /// </summary>
        public short Rotation { get; private set; }

        /// <summary>
        /// Constructor for ShowDocumentCommandArgs, used when all parameters are needed.
        /// </summary>
        /// <param name="document">The document to display.</param>
        /// <param name="pageNumber">The page number to display.</param>
        /// <param name="refreshDocument">Whether to call <see cref="Obnevio.QuickFields.ClientUtilities.IDocumentViewer.ShowDocument(Guid, string, short, int, int)"/>.
        /// This needs to be done when changing documents.</param>
        /// <param name="refreshPage">Whether to call <see cref="Obnevio.QuickFields.ClientUtilities.IDocumentViewer.ChangePage(int, int)"/>.
        /// This needs to be done when changing pages.</param>
        /// <param name="isZooming">Whether to preserve the current view and not scroll to zoom or other items.
        /// This needs to be done when zooming.</param>
        /// <param name="rotation">The rotation in degrees (0, 90, 180, 270).</param>
        public ShowDocumentCommandArgs(DocumentViewModel document, int pageNumber, bool refreshDocument = false, bool refreshPage = false, bool isZooming = false, short rotation = 0)
        {
            // Only stores the values. The page number and rotation are taken as given, and the
            // refresh and zoom flags are left for the command's handler to read.
            Document = document;
            PageNumber = pageNumber;
            // The three flags do not depend on each other. A caller can ask for a document refresh
            // and a page refresh together, or for neither.
            RefreshDocument = refreshDocument;
            RefreshPage = refreshPage;
            IsZooming = isZooming;
            // No check limits rotation to 0, 90, 180 or 270, so a caller that passes any other
            // short value has it stored unchanged.
            Rotation = rotation;
        }
    }
}
