namespace Obnevio.QuickFields.Scripting
{
    /// <summary>
    /// A document that has been stored in the repository (DocumentStored).
    /// </summary>
    public interface IStoredDocument : IInitializedDocument
    {
    }
}
