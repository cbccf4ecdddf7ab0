using System;
using System.Runtime.Serialization;

namespace Obnevio.QuickFields.Connection
{
    /// <summary>
    /// Bit flags that can be combined, for example Name | Path = 3. New members need the next
    /// unused power of two.
    /// </summary>
    [DataContract(Namespace = "")]
    [Flags]
    public enum DocumentSearchOptions
    {
        [QFDisplayNameAttribute("None")] None = 0,
        [QFDisplayNameAttribute("Name")] Name = 1,
        [QFDisplayNameAttribute("Path")] Path = 2,
        [QFDisplayNameAttribute("Metadata")] Metadata = 4,
        [QFDisplayNameAttribute("Tokens")] Tokens = 8,
        [QFDisplayNameAttribute("Session")] Session = 16,
        [QFDisplayNameAttribute("Document Class")] DocumentClass = 32,
        [QFDisplayNameAttribute("Annotation")] Annotation = 64
    }
}
