namespace Obnevio.QuickFields.Agent.Runtime.Windows
{
    using System;
    using System.Runtime.InteropServices;

    /// <summary>
    /// Describes daily schedule information
    /// </summary>
    [StructLayout(LayoutKind.Sequential)]
    internal struct Daily
    {
        /// <summary>
        /// The field width and layout follow the native structure, so keep them as declared.
        /// </summary>
        public UInt16 DaysInterval;
    };
}
