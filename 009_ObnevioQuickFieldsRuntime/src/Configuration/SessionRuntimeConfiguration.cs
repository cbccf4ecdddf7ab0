using System.Collections.Generic;

namespace Obnevio.QuickFields.Runtime
{
    /// <summary>
    /// The runtime settings of a session: its pre-processes, its document classes in identification order and the
    /// settings of unidentified documents.
    /// </summary>
    public class SessionRuntimeConfiguration : RuntimeConfiguration
    {
        public SessionRuntimeConfiguration()
        {
            DocumentClasses = new List<DocumentClassRuntimeConfiguration>();
            UnidentifiedSettings = new DocumentClassRuntimeConfiguration();
        }

        public string PreProcesses { get; set; }

        /// <summary>
        /// Whether the pre-processes also run on electronic documents.
        /// </summary>
        public bool ProcessElectronicDocuments { get; set; }

        /// <summary>
        /// The document classes; a page goes to the first one whose identification matches.
        /// </summary>
        public List<DocumentClassRuntimeConfiguration> DocumentClasses { get; private set; }

        public DocumentClassRuntimeConfiguration UnidentifiedSettings { get; set; }
    }
}
