namespace Obnevio.QuickFields.Configuration
{
    /// <summary>What happens to a document whose last page is removed (option Prompts/EmptyDocumentBehavior).</summary>
    public enum EmptyDocumentBehavior
    {
        Ask,
        Delete,
        Keep
    }
}
