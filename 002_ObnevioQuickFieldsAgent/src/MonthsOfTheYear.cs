namespace Obnevio.QuickFields.Agent
{
    using System;
    using System.ComponentModel;
    using System.Runtime.Serialization;

    /// <summary>
    /// Enumerator of the months of the year.
    /// </summary>
    [Flags]
    public enum MonthsOfTheYear : short
    {
        /// <summary>
        /// No Month is selected.
        /// </summary>
        [Browsable(false)]
        None = 0x0,

        /// <summary>
        /// The schedule will occur on January.
        /// </summary>
        [EnumMember]
        January = 0x1,

        /// <summary>
        /// The schedule will occur on February.
        /// </summary>
        [EnumMember]
        February = 0x2,

        /// <summary>
        /// The schedule will occur on March.
        /// </summary>
        [EnumMember]
        March = 0x4,

        /// <summary>
        /// The schedule will occur on April.
        /// </summary>
        [EnumMember]
        April = 0x8,

        /// <summary>
        /// The schedule will occur on May.
        /// </summary>
        [EnumMember]
        May = 0x10,

        /// <summary>
        /// The schedule will occur on June.
        /// </summary>
        [EnumMember]
        June = 0x20,

        /// <summary>
        /// The schedule will occur on July.
        /// </summary>
        [EnumMember]
        July = 0x40,

        /// <summary>
        /// The schedule will occur on August.
        /// </summary>
        [EnumMember]
        August = 0x80,

        /// <summary>
        /// The schedule will occur on September.
        /// </summary>
        [EnumMember]
        September = 0x100,

        /// <summary>
        /// The schedule will occur on October.
        /// </summary>
        [EnumMember]
        October = 0x200,

        /// <summary>
        /// The schedule will occur on November.
        /// </summary>
        [EnumMember]
        November = 0x400,

        /// <summary>
        /// The schedule will occur on December.
        /// </summary>
        [EnumMember]
        December = 0x800
    }
}
