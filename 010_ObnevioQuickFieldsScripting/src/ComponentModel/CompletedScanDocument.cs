namespace Obnevio.QuickFields.Scripting.ComponentModel
{
    using Obnevio.QuickFields.ComponentModel;

    /// <summary>
    /// Wraps a live document; adds no members beyond DocumentBase.
    /// </summary>
    internal class CompletedScanDocument : DocumentBase, ICompletedDocument
    {
        /// <summary>
        /// Initializes a new instance of <see cref="CompletedScanDocument"/>.
        /// </summary>
        internal CompletedScanDocument(QFDocument document)
            : base(document)
        { }
    }
}
