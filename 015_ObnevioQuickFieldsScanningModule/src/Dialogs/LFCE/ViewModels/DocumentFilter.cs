using System;

namespace Obnevio.QuickFields.ScanningModule.Dialogs.LFCE.ViewModels
{
    /// <summary>
    /// Options for filtering documents in a dialog.
    /// </summary>
    [Flags]
    public enum DocumentFilter : int
    {
        /// <summary>
        /// No filter.
        /// </summary>
        None = 0,

        /// <summary>
        /// Filter documents.
        /// </summary>
        Documents = 1,

        /// <summary>
        /// Filter electronic documents.
        /// </summary>
        EDocuments = 2,

        /// <summary>
        /// Filter document shortcuts.
        /// </summary>
        DocumentShortcuts = 4,

        /// <summary>
        /// Filter electronic document shortcuts.
        /// </summary>
        EDocumentShortcuts = 8
    }
}
