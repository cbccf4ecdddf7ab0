namespace Obnevio.QuickFields.ScanningModule.Dialogs.LFCE.ViewModels
{
    /// <summary>
    /// Options for editing tags.
    /// </summary>
    public enum TagEdit
    {
        /// <summary>
        /// Assign tags.
        /// </summary>
        Assign = 0,

        /// <summary>
        /// Remove tags.
        /// </summary>
        Remove = 1
    }
}
