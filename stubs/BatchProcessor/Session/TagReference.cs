// Stands in for the batch-processing designer's object model: TagReference, a tag used by a document class with
// its design.
using System;
using Obnevio.BatchProcessor.ComponentModel.Design;

namespace Obnevio.BatchProcessor.ComponentModel
{
    [Serializable]
    public class TagReference
    {
        public TagReference(TagProperties tag, TagDesign design)
        {
            Tag = tag;
            Design = design;
        }

        public TagProperties Tag { get; private set; }

        public TagDesign Design { get; set; }

        public static string GetTagName(TagReference reference)
        {
            return reference == null || reference.Tag == null ? null : reference.Tag.Name;
        }
    }
}
