using System;

namespace Obnevio.QuickFields
{
    /// <summary>
    /// The colour formats a scanner scans in; a scanner reports the ones it has as a set of these flags.
    /// </summary>
    [Flags]
    public enum ScanColorDepths
    {
        None = 0,
        BlackAndWhite = 1,
        Grayscale = 2,
        Color = 4
    }
}
