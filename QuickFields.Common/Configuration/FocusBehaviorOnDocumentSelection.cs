namespace Obnevio.QuickFields.Configuration
{
    /// <summary>Where the focus goes when a document is selected (option Revision/FocusBehaviorOnDocumentSelection).</summary>
    public enum FocusBehaviorOnDocumentSelection
    {
        CurrentField,
        DefaultField,
        Rename,
        RenameTextBox
    }
}
