namespace Obnevio.QuickFields.Configuration
{
    /// <summary>Which document is selected after a split (option Revision/SelectionBehaviorOnDocumentSplit).</summary>
    public enum SelectionBehaviorOnDocumentSplit
    {
        KeepSelectionOnSplit,
        SelectNewDocumentOnSplit
    }
}
