namespace Obnevio.QuickFields.Agent
{
    using System.Runtime.Serialization;

    /// <summary>
    /// Enumerator of the week in a month to run a schedule.
    /// </summary>
    public enum WhichWeek : short
    {
        /// <summary>
        /// There is no valid week selected.
        /// </summary>
        [EnumMember]
        None = 0x0,

        /// <summary>
        /// The schedule will run during the first week of the month.
        /// </summary>
        [EnumMember]
        FirstWeek = 0x1,

        /// <summary>
        /// The schedule will run during the second week of the month.
        /// </summary>
        [EnumMember]
        SecondWeek = 0x2,

        /// <summary>
        /// The schedule will run during the third week of the month.
        /// </summary>
        [EnumMember]
        ThirdWeek = 0x3,

        /// <summary>
        /// The schedule will run during the fourth week of the month.
        /// </summary>
        [EnumMember]
        FourthWeek = 0x4,

        /// <summary>
        /// The schedule will run during the last week of the month.
        /// </summary>
        [EnumMember]
        LastWeek = 0x5
    }
}
