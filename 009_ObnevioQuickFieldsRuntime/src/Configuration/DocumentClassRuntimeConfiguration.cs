using System.Collections.Generic;

namespace Obnevio.QuickFields.Runtime
{
    /// <summary>
    /// The runtime settings of one document class: its processes (XML), how documents are split and the document
    /// properties set on every document it creates.
    /// </summary>
    public class DocumentClassRuntimeConfiguration : RuntimeConfiguration
    {
        public DocumentClassRuntimeConfiguration()
        {
            Fields = new List<KeyValuePair<string, List<object>>>();
            Tags = new List<KeyValuePair<string, string>>();
        }

        public string IdentificationProcesses { get; set; }
        public string PageProcesses { get; set; }

        /// <summary>
        /// The processes run on each completed document.
        /// </summary>
        public string DocumentProcessses { get; set; }

        /// <summary>
        /// The number of pages of each document; 0 when documents have no fixed length.
        /// </summary>
        public int DocumentPageLength { get; set; }
        public bool HasEndPageIdentification { get; set; }
        public bool CanBeParallelized { get; set; }
        public bool ProcessElectronicDocuments { get; set; }

        /// <summary>
        /// Whether the class block runs the identification processes itself (false inside a session, which
        /// identifies pages before routing them).
        /// </summary>
        public bool RunIdentification { get; set; }
        public bool BypassIdentification { get; set; }
        public bool BypassEndPageIdentification { get; set; }

        /// <summary>
        /// Whether whole documents are reprocessed, each kept as one document.
        /// </summary>
        public bool IsSingleDocumentProcessing { get; set; }

        /// <summary>
        /// Whether this is the post-processing queue's run: only it runs the document processes (a capture or a
        /// reprocess leaves them to that queue).
        /// </summary>
        public bool IsPostProcessing { get; set; }

        public string DocumentName { get; set; }
        public string Folder { get; set; }
        public string Volume { get; set; }
        public string Template { get; set; }

        /// <summary>
        /// The field values (name and value list) set on every document.
        /// </summary>
        public List<KeyValuePair<string, List<object>>> Fields { get; private set; }

        /// <summary>
        /// The tags (name and comment) set on every document.
        /// </summary>
        public List<KeyValuePair<string, string>> Tags { get; private set; }
    }
}
