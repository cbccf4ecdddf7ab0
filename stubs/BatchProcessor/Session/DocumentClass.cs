// Stands in for the batch-processing designer's object model: DocumentClass, a session's document class.
using System;

namespace Obnevio.BatchProcessor.ComponentModel
{
    [Serializable]
    public partial class DocumentClass : ISessionItem
    {
        public int Id { get; set; }

        public string Name { get; set; }

        public override string ToString()
        {
            return Name;
        }
    }
}
