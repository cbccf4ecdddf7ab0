namespace Obnevio.QuickFields.Agent.Runtime.Windows
{
    using System;

    /// <summary>
    /// Defines system schedule property sheet flags
    /// </summary>
    [Flags]
    internal enum PropPages
    {
        /// <summary>
        /// These values are distinct bits, so several pages can be combined in one value.
        /// </summary>
        Task = 0x1,
        Schedule = 0x2,
        Settings = 0x4
    }
}
