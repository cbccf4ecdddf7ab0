/*
 * Holds static composite commands shared across modules. The ribbon and the keyboard gestures
 * execute one of them, and each view model that handles the action registers its own command with
 * it. One call then reaches every registered command.
 */
using Microsoft.Practices.Prism.Commands;

namespace Obnevio.QuickFields.Commands
{
    /// <summary>
    /// The commands the ribbon and the keyboard gestures reach across modules: the view models that
    /// handle one register their own command with it.
    /// </summary>
    public static class GlobalCommands
    {
        /// <summary>
        /// The five pane and layout toggles are ToggleCompositeCommand. The commands from
        /// MarkDocumentAsReviewed on are plain CompositeCommand. Being static readonly fields, they
        /// live for the whole process, and a registered command stays registered until it is
        /// unregistered, for example with UnregisterAllCommands.
        /// </summary>
        public static readonly ToggleCompositeCommand ToggleDocumentImagePane = new ToggleCompositeCommand();
        public static readonly ToggleCompositeCommand ToggleDocumentTextPane = new ToggleCompositeCommand();
        public static readonly ToggleCompositeCommand ToggleDocumentThumbnailsPane = new ToggleCompositeCommand();
        public static readonly ToggleCompositeCommand ToggleCompactLayout = new ToggleCompositeCommand();
        public static readonly ToggleCompositeCommand ToggleDocumentListPane = new ToggleCompositeCommand();
        /// <summary>
        /// A CompositeCommand can execute only when each registered command can. One with nothing
        /// registered cannot execute, so a button bound to it stays disabled until a view model
        /// registers.
        /// </summary>
        public static readonly CompositeCommand MarkDocumentAsReviewed = new CompositeCommand();
        public static readonly CompositeCommand StoreDocuments = new CompositeCommand();
        public static readonly CompositeCommand StoreAllDocuments = new CompositeCommand();
        public static readonly CompositeCommand DeleteAllDocuments = new CompositeCommand();
        public static readonly CompositeCommand RenameDocument = new CompositeCommand();
        public static readonly CompositeCommand GoToNextDocument = new CompositeCommand();
        public static readonly CompositeCommand GoToPreviousDocument = new CompositeCommand();
        public static readonly CompositeCommand GoToNextDocumentWithError = new CompositeCommand();
        public static readonly CompositeCommand GoToPreviousDocumentWithError = new CompositeCommand();
        public static readonly CompositeCommand GoToNextPage = new CompositeCommand();
        public static readonly CompositeCommand GoToPreviousPage = new CompositeCommand();
        public static readonly CompositeCommand ZoomIn = new CompositeCommand();
        public static readonly CompositeCommand ZoomOut = new CompositeCommand();
        public static readonly CompositeCommand StartStopScanning = new CompositeCommand();
        public static readonly CompositeCommand ShowScanSettings = new CompositeCommand();
        public static readonly CompositeCommand ShowHelp = new CompositeCommand();
        public static readonly CompositeCommand ResetLayout = new CompositeCommand();
        public static readonly CompositeCommand ToggleStartPageCommand = new CompositeCommand();
    }
}
