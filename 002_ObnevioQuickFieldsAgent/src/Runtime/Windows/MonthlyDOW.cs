namespace Obnevio.QuickFields.Agent.Runtime.Windows
{
    using System;
    using System.Runtime.InteropServices;

    /// <summary>
    /// Defines system day of the week and month of the year types that can be used when specifying
    /// a schedule's trigger settings.
    /// </summary>
    [StructLayout(LayoutKind.Sequential)]
    internal struct MonthlyDOW
    {
        /// <summary>
        /// The field order and the 16-bit widths follow the native structure, so do not reorder or
        /// resize them.
        /// </summary>
        public UInt16 WhichWeek;

        public UInt16 DaysOfTheWeek;

        public UInt16 Months;
    };
}
