// Stands in for the designer's session model: what the updater add-ins use of a capture session: its
// unidentified-document settings, display mode, and the properties add-ins keep in it.
using System.Collections.Generic;
using Obnevio.ComponentModel;

namespace Obnevio.QuickFields.ComponentModel
{
    public partial class QFSession
    {
        public SessionUnidentifiedDocumentsSettings UnidentifiedDocumentsSettings { get; } = new SessionUnidentifiedDocumentsSettings();

        public SessionDisplayMode DisplayMode { get; set; }

        public bool IsRecoveredSession { get; set; }

        public Dictionary<string, object> OtherProperties { get; } = new Dictionary<string, object>();

        public bool HasOtherProperties
        {
            get { return OtherProperties.Count > 0; }
        }
    }
}
