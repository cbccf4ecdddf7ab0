namespace Obnevio.QuickFields.Configuration
{
    /// <summary>
    /// Option Revision/SelectionBehaviorOnDocumentSplit: which document stays selected after a split.
    /// </summary>
    public enum SelectionBehaviorOnDocumentSplit
    {
        KeepSelection,
        SelectNewDocumentOnSplit
    }
}
