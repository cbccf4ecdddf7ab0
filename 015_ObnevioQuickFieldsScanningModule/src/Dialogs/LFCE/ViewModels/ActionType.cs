namespace Obnevio.QuickFields.ScanningModule.Dialogs.LFCE.ViewModels
{
    /// <summary>
    /// Defines the actions that can be performed on a document.
    /// </summary>
    public enum ActionType
    {
        /// <summary>
        /// Assign fields on the current document.
        /// </summary>
        AssignFields = 1,

        /// <summary>
        /// Assign a template.
        /// </summary>
        AssignTemplate,

        /// <summary>
        /// Assign tags.
        /// </summary>
        AssignTags,

        /// <summary>
        /// Move document.
        /// </summary>
        MoveDocument,

        /// <summary>
        /// Delete the document.
        /// </summary>
        DeleteDocument
    }
}
