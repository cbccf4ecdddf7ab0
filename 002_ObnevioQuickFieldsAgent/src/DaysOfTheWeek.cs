namespace Obnevio.QuickFields.Agent
{
    using System;
    using System.Runtime.Serialization;

    /// <summary>
    /// Enumerator of the days of the week.
    /// </summary>
    [Flags]
    [DataContract]
    public enum DaysOfTheWeek : short
    {
        /// <summary>
        /// No Day is selected.
        /// </summary>
        [EnumMember]
        None = 0x0,

        /// <summary>
        /// The schedule will occur on Sunday.
        /// </summary>
        [EnumMember]
        Sunday = 0x1,

        /// <summary>
        /// The schedule will occur on Monday.
        /// </summary>
        [EnumMember]
        Monday = 0x2,

        /// <summary>
        /// The schedule will occur on Tuesday.
        /// </summary>
        [EnumMember]
        Tuesday = 0x4,

        /// <summary>
        /// The schedule will occur on Wednesday.
        /// </summary>
        [EnumMember]
        Wednesday = 0x8,

        /// <summary>
        /// The schedule will occur on Thursday.
        /// </summary>
        [EnumMember]
        Thursday = 0x10,

        /// <summary>
        /// The schedule will occur on Friday.
        /// </summary>
        [EnumMember]
        Friday = 0x20,

        /// <summary>
        /// The schedule will occur on Saturday.
        /// </summary>
        [EnumMember]
        Saturday = 0x40
    }
}
