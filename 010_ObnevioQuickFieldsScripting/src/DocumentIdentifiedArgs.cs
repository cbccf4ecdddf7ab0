using Obnevio.QuickFields.ComponentModel;
using Obnevio.QuickFields.Scripting.Events;
using System.ComponentModel;

namespace Obnevio.QuickFields.Scripting
{
    /// <summary>
    /// The DocumentIdentifiedArgs class provides information for the DocumentIdentified event. This event occurs when an existing document has been identified during the Identification created event.
    /// </summary>
    public class DocumentIdentifiedArgs : DocumentIdentificationArgs
    {
        /// <summary>
        /// Initializes a new instance of the DocumentIdentifiedArgs class.
        /// </summary>
        /// <param name="currentScanDocument">The current document loaded into the Scan Template Editor</param>
        public DocumentIdentifiedArgs(Obnevio.QuickFields.ComponentModel.QFDocument currentScanDocument)
            : base(currentScanDocument) { }
    }
}
