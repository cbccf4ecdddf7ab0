namespace Obnevio.QuickFields.ScanningModule.ViewModels
{
    /// <summary>
    /// Represents the type of the ScanItem.
    /// </summary>
    public enum ScanItemType
    {
        /// <summary>
        /// ScanItem represents the current configuration.
        /// </summary>
        CurrentConfiguration,

        /// <summary>
        /// ScanItem represents the original configuration.
        /// </summary>
        OriginalConfiguration,

        /// <summary>
        /// ScanItem represents a session document template.
        /// </summary>
        SessionDocumentClass,

        /// <summary>
        /// ScanItem represents a template that can be used to show a dialog.
        /// </summary>
        ShowDialog,

        /// <summary>
        /// ScanItem represents a section header.
        /// </summary>
        Header,

        /// <summary>
        /// ScanItem represents a category with children.
        /// </summary>
        Category,

        /// <summary>
        /// ScanItem represents a recent item.
        /// </summary>
        RecentItem,

        /// <summary>
        /// ScanItem represents a display error
        /// </summary>
        Error
    }
}
