/*
 * Bit flags that choose which parts of a document a search looks in. Because the values are powers
 * of two and the enum has [Flags], options combine: Name | Metadata is 5. The data contract
 * attributes let the combined value be serialized.
 */
using System;
using System.Runtime.Serialization;

namespace Obnevio.QuickFields.Connection
{
    [DataContract(Namespace = "")]
    [Flags]
    public enum DocumentSearchOptions
    {
        /// <summary>
        /// None is the empty set, and HasFlag(None) returns true for every value.
        /// </summary>
        [EnumMember] [QFDisplayNameAttribute("None")] None = 0,
        [EnumMember] [QFDisplayNameAttribute("Name")] Name = 1,
        [EnumMember] [QFDisplayNameAttribute("Path")] Path = 2,
        [EnumMember] [QFDisplayNameAttribute("Metadata")] Metadata = 4,
        [EnumMember] [QFDisplayNameAttribute("Tokens")] Tokens = 8,
        [EnumMember] [QFDisplayNameAttribute("Session")] Session = 16,
        [EnumMember] [QFDisplayNameAttribute("Document Class")] DocumentClass = 32,
        [EnumMember] [QFDisplayNameAttribute("Annotation")] Annotation = 64
    }
}
