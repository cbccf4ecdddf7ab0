// Stands in for the designer's session model: SessionUnidentifiedDocumentsSettings, where a session stores
// documents no class identified.
using System;
using Obnevio.BatchProcessor;
using Obnevio.BatchProcessor.ComponentModel;

namespace Obnevio.QuickFields.ComponentModel
{
    [Serializable]
    public class SessionUnidentifiedDocumentsSettings
    {
        public bool IsConfigured { get; set; }

        public VolumeProperties Volume { get; set; } = new VolumeProperties();

        public ConnectionProfile ConnectionProfile { get; set; } = new ConnectionProfile();
    }
}
