namespace Obnevio.QuickFields.Agent.Runtime.Windows
{
    using System;
    using System.Runtime.InteropServices;

    /// <summary>
    /// Defines system monthly schedule trigger information
    /// </summary>
    [StructLayout(LayoutKind.Sequential)]
    internal struct MonthlyDate
    {
        /// <summary>
        /// A 32-bit Days field followed by 16-bit Months must match the native sequential layout.
        /// </summary>
        public UInt32 Days;

        public UInt16 Months;
    };
}
