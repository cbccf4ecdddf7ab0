/*
 * Exposes a QFDocument's tags to scripts through its Tags object. Definitions list the tags the
 * repository knows, while TagValueStore holds the tags assigned to the document and their
 * comments. Writes go through SetTagValue or the store and call MarkModified when they run.
 */
using System.Collections.Generic;

using Obnevio.BatchProcessor;
using Obnevio.Collections;
using Obnevio.BatchProcessor.ComponentModel;
using Obnevio.QuickFields.ComponentModel;

namespace Obnevio.QuickFields.Scripting.ComponentModel
{
    internal class ScriptedTags : BaseScriptObject, IQFTags
    {
        QFDocument document;

        public ScriptedTags(QFDocument document) : base()
        {
            this.document = document;
            this.StorageItem = this.document;
        }

        internal Tags TagsObject
        {
            get
            {
                return document.Tags;
            }
        }

        /// <summary>
        /// Takes the tag name from each pair that GetAssignedTagValues returns when passed null.
        /// </summary>
        public string[] AssignedTags
        {
            get
            {
                List<string> result = new List<string>();
                IEnumerable<Pair<TagProperties, string>> tagsAndValues = TagsObject.TagValueStore.GetAssignedTagValues(null);
                foreach (Pair<TagProperties, string> pair in tagsAndValues)
                {
                    result.Add(pair.First.Name);
                }

                return result.ToArray();
            }
        }

        public string[] RepositoryTags
        {
            get
            {
                List<string> result = new List<string>();
                foreach (TagProperties tagProps in TagsObject.Definitions)
                {
                    result.Add(tagProps.Name);
                }

                return result.ToArray();
            }
        }

        public bool IsTagAssigned(string tagName)
        {
            return TagsObject.TagValueStore.ContainsTag(tagName);
        }

        /// <summary>
        /// The second argument is true only when a comment is given, and the tag is written whether
        /// or not it was already assigned.
        /// </summary>
        public void AssignTag(string tagName, string comment)
        {
            TagsObject.SetTagValue(tagName, (comment != null), comment);
            this.MarkModified();
        }

        /// <summary>
        /// Reads the comment straight from the store by tag name.
        /// </summary>
        public string GetTagComment(string tagName)
        {
            return TagsObject.TagValueStore[tagName];
        }

        public void UnassignTag(string tagName)
        {
            TagsObject.TagValueStore.RemoveTag(tagName);
            this.MarkModified();
        }

        public void ClearAllTags()
        {
            TagsObject.TagValueStore.Clear();
            this.MarkModified();
        }

        /// <summary>
        /// Does nothing, not even flag a change, when the tag isn't assigned.
        /// </summary>
        public void SetTagComment(string tagName, string comment)
        {
            if (TagsObject.TagValueStore.ContainsTag(tagName))
            {
                TagsObject.SetTagValue(tagName, (comment != null), comment);
                this.MarkModified();
            }
        }

        /// <summary>
        /// Setting true on a tag that is already assigned does nothing and keeps its comment, and a
        /// newly assigned tag gets an empty comment. Setting false removes the tag and flags a
        /// change even when the tag wasn't assigned.
        /// </summary>
        public void SetTagState(string tagName, bool isTagSet)
        {
            if (isTagSet && TagsObject.TagValueStore.ContainsTag(tagName) == false)
            {
                TagsObject.SetTagValue(tagName, true, string.Empty);
                this.MarkModified();
            }
            else if (!isTagSet)
            {
                TagsObject.TagValueStore.RemoveTag(tagName);
                this.MarkModified();
            }
        }
    }
}
