namespace Obnevio.QuickFields.Scripting
{
    using Obnevio.QuickFields.ComponentModel;
    using Obnevio.QuickFields.Scripting.Events;

    /// <summary>
    /// Event argument for the DocumentUnidentified event. DocumentIdentificationArgs is the base type for this class.
    /// </summary>
    public class DocumentUnidentifiedArgs : DocumentIdentificationArgs
    {
        /// <summary>
        /// Initializes a new instance of <see cref="DocumentUnidentifiedArgs"/>.
        /// </summary>
        internal DocumentUnidentifiedArgs(QFDocument document)
            : base(document)
        { }
    }
}
