using System.Collections.Generic;
using System.Runtime.Serialization;
using Obnevio.QuickFields.Enums;

namespace Obnevio.QuickFields.Configuration
{
    /// <summary>
    /// The capture engine of an application configuration and the engine properties (folder,
    /// filter, paper size, ...) the start pages and toolbars write into it.
    /// </summary>
    [DataContract(Namespace = "")]
    [KnownType(typeof(long))]
    [KnownType(typeof(string[]))]
    public class ScanEngineConfiguration
    {
        public ScanEngineConfiguration()
        {
            Properties = new Dictionary<string, object>();
        }

        [DataMember]
        public ScannerType Type { get; set; }

        [DataMember]
        public Dictionary<string, object> Properties { get; set; }
    }
}
