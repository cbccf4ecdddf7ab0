/*
 * Builds a read-only list of tags from a token dictionary, keeping only keys made of the prefix, a
 * non-empty name and a closing underscore. Tags keep the dictionary's enumeration order, and
 * lookup by name ignores case.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;

namespace Obnevio.QuickFields.Models
{
    /// <summary>
    /// The tags of a document, read from its "_Tag.NAME_" tokens.
    /// </summary>
    public class DocumentTagCollection : ReadOnlyCollection<DocumentTag>
    {
        public const string TokenPrefix = "_Tag.";

        public DocumentTagCollection(IDictionary<string, object> tokens)
            : base(FromTokens(tokens))
        {
        }

        /// <returns>The tag with the name (case-insensitive), or null.</returns>
        public DocumentTag GetTag(string name)
        {
            // Keys are matched ordinally, so "_Tag.A_" and "_Tag.a_" both become tags, and only
            // the first one in list order can be found here.
            return this.FirstOrDefault(t => string.Equals(t.Name, name, StringComparison.OrdinalIgnoreCase));
        }

        private static IList<DocumentTag> FromTokens(IDictionary<string, object> tokens)
        {
            // For "_Tag.Urgent_" (length 12 > 6) the name is the substring from 5 of length 12-5-1
            // = 6, "Urgent". "_Tag._" fails the length check, and a value that is not a string is
            // converted with Convert.ToString.
            return tokens
                .Where(t => t.Key.Length > TokenPrefix.Length + 1 && t.Key.StartsWith(TokenPrefix, StringComparison.Ordinal) && t.Key.EndsWith("_", StringComparison.Ordinal))
                .Select(t => new DocumentTag(t.Key.Substring(TokenPrefix.Length, t.Key.Length - TokenPrefix.Length - 1), t.Value as string ?? Convert.ToString(t.Value)))
                .ToList();
        }
    }
}
