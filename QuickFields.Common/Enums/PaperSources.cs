using System;

namespace Obnevio.QuickFields
{
    /// <summary>
    /// Where a scanner takes its paper from; a scanner reports the sources it has as a set of these flags.
    /// </summary>
    [Flags]
    public enum PaperSources
    {
        None = 0,
        Flatbed = 1,
        Feeder = 2,
        Duplex = 4
    }
}
