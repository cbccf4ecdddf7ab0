namespace Obnevio.QuickFields.Agent.ComponentModel
{
    using System.Runtime.Serialization;

    /// <summary>
    /// Enumerator for the running status of a schedule.
    /// </summary>
    [DataContract]
    public enum ScheduleStatus
    {
        /// <summary>
        /// Gets the schedule has not been run.
        /// </summary>
        [EnumMember]
        NeverRun = 0,

        /// <summary>
        /// Gets the schedule is active and waiting for its next run date.
        /// </summary>
        [EnumMember]
        Active = 1,

        /// <summary>
        /// Gets the schedule is queued to run.
        /// </summary>
        [EnumMember]
        Queued = 8,

        /// <summary>
        /// Gets the schedule is currently running.
        /// </summary>
        [EnumMember]
        Running = 2,

        /// <summary>
        /// Gets the schedule has finished running and is waiting for collection.
        /// </summary>
        [EnumMember]
        Finished = 7,

        /// <summary>
        /// Gets the schedule has not been connected to a server.
        /// </summary>
        [EnumMember]
        Unlinked = 3,

        /// <summary>
        /// Gets the schedule has not been connected to a server, but will run as an import task
        /// </summary>
        [EnumMember]
        UnlinkedTask = 6,

        /// <summary>
        /// Gets the schedule is disabled.
        /// </summary>
        [EnumMember]
        Disabled = 4,

        /// <summary>
        /// Gets the schedule has an expired run date.
        /// </summary>
        [EnumMember]
        Expired = 5
    }
}
