using System;

namespace Obnevio.QuickFields.Runtime
{
    /// <summary>
    /// Defines the type of a runtime message.
    /// </summary>
    public enum RuntimeMessageType
    {
        /// <summary>
        /// The error.
        /// </summary>
        Error = 1,

        /// <summary>
        /// The warning.
        /// </summary>
        Warning = 2,

        /// <summary>
        /// The information.
        /// </summary>
        Information = 3
    }

    /// <summary>
    /// Defines the type of token.
    /// </summary>
    [Flags]
    internal enum TokenType
    {
        /// <summary>
        /// Values are bit flags meant to be combined. Bits 0x20 to 0x80 are unassigned, so the
        /// read-only flag and the hidden flag sit apart.
        /// </summary>
        TokenTypeUndefined = 0x0,
        TokenTypeGlobal = 0x1,
        TokenTypeProcess = 0x2,
        TokenTypePage = 0x4,
        TokenTypeDocument = 0x8,
        TokenTypeReadOnly = 0x10,
        TokenTypeHidden = 0x100,
        TokenTypeMultiValued = 0x200,
        TokenTypeReplaceAlways = 0x400,
        TokenTypeReplaceIfBlank = 0x800,
        TokenTypeAppendToValue = 0x1000
    }
}
