using Microsoft.Practices.Prism.Commands;

namespace Obnevio.QuickFields.Commands
{
    /// <summary>
    /// The commands of the main window's menus, tool bar and shortcuts. The views that can carry
    /// them out register their own commands here, so the shell needs no reference to them.
    /// </summary>
    public static class GlobalCommands
    {
        public static readonly CompositeCommand StoreDocuments = new CompositeCommand();
        public static readonly CompositeCommand StoreAllDocuments = new CompositeCommand();
        public static readonly CompositeCommand DeleteAllDocuments = new CompositeCommand();
        public static readonly CompositeCommand MarkDocumentAsReviewed = new CompositeCommand();
        public static readonly CompositeCommand RenameDocument = new CompositeCommand();
        public static readonly CompositeCommand ToggleCompactLayout = new CompositeCommand();
        public static readonly CompositeCommand GoToNextDocument = new CompositeCommand();
        public static readonly CompositeCommand GoToPreviousDocument = new CompositeCommand();
        public static readonly CompositeCommand GoToNextDocumentWithError = new CompositeCommand();
        public static readonly CompositeCommand GoToPreviousDocumentWithError = new CompositeCommand();
        public static readonly CompositeCommand GoToNextPage = new CompositeCommand();
        public static readonly CompositeCommand GoToPreviousPage = new CompositeCommand();
        public static readonly CompositeCommand ZoomIn = new CompositeCommand();
        public static readonly CompositeCommand ZoomOut = new CompositeCommand();
        public static readonly CompositeCommand ToggleDocumentImagePane = new CompositeCommand();
        public static readonly CompositeCommand ToggleDocumentTextPane = new CompositeCommand();
        public static readonly CompositeCommand ToggleDocumentThumbnailsPane = new CompositeCommand();
        public static readonly CompositeCommand ToggleDocumentListPane = new CompositeCommand();
        public static readonly CompositeCommand ToggleStartPageCommand = new CompositeCommand();
        public static readonly CompositeCommand ShowHelp = new CompositeCommand();
        public static readonly CompositeCommand ResetLayout = new CompositeCommand();
        public static readonly CompositeCommand StartStopScanning = new CompositeCommand();
        public static readonly CompositeCommand ShowScanSettings = new CompositeCommand();
    }
}
