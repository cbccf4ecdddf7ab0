namespace Obnevio.QuickFields.Scripting.ComponentModel
{
    using Obnevio.QuickFields.ComponentModel;

    /// <summary>
    /// Wraps the live document currently being processed.
    /// </summary>
    internal class CurrentScanDocument : DocumentBase, ICurrentScanDocument
    {
        /// <summary>
        /// Initializes a new instance of <see cref="CurrentScanDocument"/>.
        /// </summary>
        internal CurrentScanDocument(Obnevio.QuickFields.ComponentModel.QFDocument document)
            : base(document)
        { }
    }
}
