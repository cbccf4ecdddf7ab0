// Stands in for the batch-processing designer's object model: a tag's description and kind.
using System;

namespace Obnevio.BatchProcessor.ComponentModel
{
    public partial class TagProperties
    {
        public string Description { get; set; }

        public TagType TagType { get; set; }
    }
}
