// Stands in for the batch-processing engine's object model: the result of storing a document in the repository:
// the stored document, its folder, an extra link or version entry, the connection used, and errors.
using System;
using System.Collections.Generic;
using Obnevio.BatchProcessor.ComponentModel;

namespace Obnevio.BatchProcessor.Runtime
{
    public partial class StoreDocumentResult
    {
        private readonly List<Exception> errors = new List<Exception>();
        private readonly List<string> invalidFields = new List<string>();

        public DocumentProperties Item { get; set; }

        public EntryProperties ParentFolder { get; set; }

        public EntryProperties AdditionalItem { get; set; }

        /// <summary>
        /// "LINK" or "VERSION" when AdditionalItem is set.
        /// </summary>
        public string AdditionalItemType { get; set; }

        /// <summary>
        /// True when the store created the document, false when it added to an existing one.
        /// </summary>
        public bool CreatedNew { get; set; }

        public string Server { get; set; }

        public string UserName { get; set; }

        public string UserSID { get; set; }

        public IList<Exception> Errors
        {
            get { return errors; }
        }

        public ICollection<string> InvalidFields
        {
            get { return invalidFields; }
        }
    }
}
