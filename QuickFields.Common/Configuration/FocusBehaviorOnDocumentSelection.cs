namespace Obnevio.QuickFields.Configuration
{
    /// <summary>
    /// Option Revision/FocusBehaviorOnDocumentSelection: where the focus goes when a document is
    /// selected. The rename box is named both ways in the code.
    /// </summary>
    public enum FocusBehaviorOnDocumentSelection
    {
        None,
        DefaultField,
        CurrentField,
        Rename,
        RenameTextBox = Rename
    }
}
