namespace Obnevio.QuickFields.Scripting.ComponentModel
{
    /// <summary>
    /// Starts from XML, and the live document is parsed from it on first access.
    /// </summary>
    internal class CreatedDocument : DocumentBase, ICreatedDocument
    {
        /// <summary>
        /// Initializes a new instance of <see cref="CreatedDocument"/>.
        /// </summary>
        /// <param name="documentXml">The new document in XML format.</param>
        internal CreatedDocument(string documentXml)
            : base(documentXml)
        { }
    }
}
