// Stands in for the batch-processing engine's object model: the tags of a document: the tag definitions it may use and
// the tags assigned to it with their comments.
using System;
using System.Collections.Generic;
using System.Linq;

namespace Obnevio.BatchProcessor.ComponentModel
{
    public partial class Tags
    {
        private readonly TagValueStore tagValueStore = new TagValueStore();

        public Tags()
        {
            Definitions = new List<TagProperties>();
        }

        public IList<TagProperties> Definitions { get; set; }

        public TagValueStore TagValueStore
        {
            get { return tagValueStore; }
        }

        /// <summary>
        /// Assigns the tag of that name (from the definitions; a tag not defined gets a definition of its own) with the
        /// comment, or with no comment when hasComment is false.
        /// </summary>
        public void SetTagValue(string tagName, bool hasComment, string comment)
        {
            TagProperties tag = Definitions.FirstOrDefault(t => string.Equals(t.Name, tagName, StringComparison.OrdinalIgnoreCase));
            if (tag == null)
                tag = new TagProperties { Name = tagName };
            tagValueStore.SetTag(tag, hasComment ? comment : null);
        }
    }
}
