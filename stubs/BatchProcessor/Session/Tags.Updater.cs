// Stands in for the batch-processing designer's object model: what the updater add-ins use of a document class's
// Tags: the designs of the tags it uses (References), clearing and setting tags by definition.
using System.Collections.Generic;
using Obnevio.BatchProcessor.ComponentModel.Design;

namespace Obnevio.BatchProcessor.ComponentModel
{
    public partial class Tags
    {
        private readonly List<TagReference> references = new List<TagReference>();

        public IEnumerable<TagReference> References
        {
            get { return references; }
        }

        public bool IsModified { get; private set; }

        /// <summary>
        /// Takes off every tag and forgets their designs.
        /// </summary>
        public void ClearTagValues()
        {
            TagValueStore.Clear();
            references.Clear();
            MarkModified();
        }

        /// <summary>
        /// Applies the tag, with its comment when it has one.
        /// </summary>
        public void SetTagValue(TagProperties tag, bool hasComment, string comment)
        {
            TagValueStore.SetTag(tag, hasComment ? comment : null);
            if (FindReference(tag) == null)
            {
                references.Add(new TagReference(tag, new TagDesign()));
            }
            MarkModified();
        }

        public void SetDesignProperties(TagProperties tag, TagDesign design)
        {
            TagReference reference = FindReference(tag);
            if (reference == null)
            {
                references.Add(new TagReference(tag, design));
            }
            else
            {
                reference.Design = design;
            }
            MarkModified();
        }

        public void MarkModified()
        {
            IsModified = true;
        }

        private TagReference FindReference(TagProperties tag)
        {
            return references.Find(r => r.Tag == tag);
        }
    }
}
