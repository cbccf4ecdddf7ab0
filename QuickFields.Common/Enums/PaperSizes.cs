using System;

namespace Obnevio.QuickFields
{
    /// <summary>
    /// Paper sizes of a scanner; a scanner reports the sizes it supports as a set of these flags.
    /// The engine keeps the value as a long.
    /// </summary>
    [Flags]
    public enum PaperSizes : long
    {
        None = 0,
        Letter = 1,
        Legal = 2,
        A3 = 4,
        A4 = 8,
        A5 = 16,
        B4 = 32,
        B5 = 64,
        Executive = 128,
        Tabloid = 256,
        BusinessCard = 512
    }
}
