using Obnevio.QuickFields.Connection;
using System;
using System.Windows.Forms;

namespace Obnevio.QuickFields.BriviZo.UI
{
    /// <summary>
    /// Entry kinds; negative values are documents and shortcuts, others are folder-like.
    /// </summary>
    enum LFEntryType
    {
        /// <summary>A document on a volume.</summary>
        Document = -2,
        /// <summary>Shortcut. </summary>
        Shortcut = -1,
        /// <summary>A regular folder that contains entries.</summary>
        Folder = 0,
        /// <summary>A series.</summary>
        Series = 1,
        /// <summary>A shortcut to a folder.</summary>
        FolderShortcut = 2,
        /// <summary>A shortcut to a document.</summary>
        DocumentShortcut = 3,
    }
    /// <summary>
    /// Bit values that can be combined; an entry may carry several, for example Folder |
    /// RecordFolder is 0x0140.
    /// </summary>
    [Flags]
    enum LFEntryFlag
    {
        Index = 0x0001,
        UseOwnFilter = 0x0002,
        EDoc = 0x0010,
        RecordFolder = 0x0040,
        RecordSeries = 0x0080,
        Folder = 0x0100,
    }
}
