// Stands in for the batch-processing designer's object model: Session, the base of an open session: its name,
// id and file, its documents by repository and folder, and the items changed since it was saved.
using System;
using System.Collections.Generic;

namespace Obnevio.BatchProcessor.ComponentModel
{
    public partial class Session
    {
        private readonly List<object> modifiedItems = new List<object>();

        public string Name { get; set; }

        public Guid SessionId { get; set; }

        /// <summary>
        /// The session file.
        /// </summary>
        public string Path { get; set; }

        public DocumentManager DocumentManager { get; } = new DocumentManager();

        public bool IsModified
        {
            get { return modifiedItems.Count > 0; }
        }

        /// <summary>
        /// The items marked modified since the session was saved.
        /// </summary>
        public IList<object> ModifiedItems
        {
            get { return modifiedItems; }
        }

        public void MarkModified(object item)
        {
            if (!modifiedItems.Contains(item))
            {
                modifiedItems.Add(item);
            }
        }
    }
}
