namespace Obnevio.QuickFields.Configuration
{
    /// <summary>
    /// Option Prompts/EmptyDocumentBehavior: what happens to a document whose last page was removed.
    /// </summary>
    public enum EmptyDocumentBehavior
    {
        Ask,
        Delete,
        Keep
    }
}
