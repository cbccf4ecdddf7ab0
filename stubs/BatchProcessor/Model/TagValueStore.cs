// Stands in for the batch-processing engine's object model: the tags assigned to a document (names compared without
// case), in the order they were assigned, each with its comment (null for none).
using System;
using System.Collections.Generic;
using System.Linq;
using Obnevio.Collections;

namespace Obnevio.BatchProcessor.ComponentModel
{
    public partial class TagValueStore
    {
        private readonly List<Pair<TagProperties, string>> assigned = new List<Pair<TagProperties, string>>();

        /// <summary>
        /// The assigned tags with their comments; with definitions given, only those tags.
        /// </summary>
        public IEnumerable<Pair<TagProperties, string>> GetAssignedTagValues(IEnumerable<TagProperties> definitions)
        {
            if (definitions == null)
                return assigned.ToList();
            return assigned.Where(p => definitions.Any(d => SameName(d.Name, p.First.Name))).ToList();
        }

        public bool ContainsTag(string tagName)
        {
            return Find(tagName) != null;
        }

        /// <summary>
        /// The comment of the assigned tag; null when it has none or is not assigned.
        /// </summary>
        public string this[string tagName]
        {
            get
            {
                Pair<TagProperties, string> pair = Find(tagName);
                return pair == null ? null : pair.Second;
            }
        }

        public void SetTag(TagProperties tag, string comment)
        {
            Pair<TagProperties, string> pair = Find(tag.Name);
            if (pair == null)
                assigned.Add(new Pair<TagProperties, string>(tag, comment));
            else
                pair.Second = comment;
        }

        public void RemoveTag(string tagName)
        {
            Pair<TagProperties, string> pair = Find(tagName);
            if (pair != null)
                assigned.Remove(pair);
        }

        public void Clear()
        {
            assigned.Clear();
        }

        private Pair<TagProperties, string> Find(string tagName)
        {
            return assigned.FirstOrDefault(p => SameName(p.First.Name, tagName));
        }

        private static bool SameName(string a, string b)
        {
            return string.Equals(a, b, StringComparison.OrdinalIgnoreCase);
        }
    }
}
