using System.Collections.Generic;

namespace Obnevio.QuickFields.Configuration
{
    /// <summary>
    /// The capture engine of an application configuration and the engine property values saved
    /// with it.
    /// </summary>
    public class EngineConfiguration
    {
        public EngineConfiguration()
        {
            Properties = new Dictionary<string, object>();
        }

        public ScannerType Type { get; set; }

        public Dictionary<string, object> Properties { get; set; }
    }
}
