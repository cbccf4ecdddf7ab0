namespace Obnevio.QuickFields.Scripting
{
    /// <summary>
    /// A document just created by the engine, handed to the DocumentCreated event as XML; Update commits the
    /// script's changes to that XML.
    /// </summary>
    public interface ICreatedDocument : IInitializedDocument, IUpdateableObject
    {
    }
}
