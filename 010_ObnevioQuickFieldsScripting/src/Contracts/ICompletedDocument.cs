namespace Obnevio.QuickFields.Scripting
{
    /// <summary>
    /// A document whose pages have all been processed (AfterDocumentProcessed, BeforeDocumentStored).
    /// </summary>
    public interface ICompletedDocument : IInitializedDocument
    {
    }
}
