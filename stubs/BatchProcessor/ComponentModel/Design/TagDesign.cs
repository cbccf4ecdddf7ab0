// Stands in for the batch-processing designer's object model: TagDesign, how a document class shows a tag
// (required, read-only, the default it is applied with).
using System;

namespace Obnevio.BatchProcessor.ComponentModel.Design
{
    [Serializable]
    public class TagDesign
    {
        public bool IsRequired { get; set; }

        public bool IsReadOnly { get; set; }

        public bool AppliedByDefault { get; set; }
    }
}
