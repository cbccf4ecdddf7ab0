namespace Obnevio.QuickFields.Agent
{
    using System.Runtime.Serialization;

    /// <summary>
    /// Enumerator of the options when triggering a schedule.
    /// </summary>
    [DataContract]
    public enum TriggerType
    {
        /// <summary>
        /// Schedule has to be ran once
        /// </summary>
        [EnumMember]
        RunOnce,

        /// <summary>
        /// Schedule is ran daily
        /// </summary>
        [EnumMember]
        RunDaily,

        /// <summary>
        /// Schedule is ran weekly
        /// </summary>
        [EnumMember]
        RunWeekly,

        /// <summary>
        /// Schedule is ran monthly
        /// </summary>
        [EnumMember]
        RunMonthly,

        /// <summary>
        /// Schedule is ran on a specific monthly day of the week
        /// </summary>
        [EnumMember]
        RunMonthlyDOW,

        /// <summary>
        /// Schedule is ran when the computer is idle
        /// </summary>
        [EnumMember]
        OnIdle,

        /// <summary>
        /// Schedule is ran when the computer is started
        /// </summary>
        [EnumMember]
        OnSystemStart,

        /// <summary>
        /// Schedule is ran when the computer logs on
        /// </summary>
        [EnumMember]
        OnLogon,

        /// <summary>
        /// Schedule has no trigger
        /// </summary>
        [EnumMember]
        None = 1000,
    }
}
