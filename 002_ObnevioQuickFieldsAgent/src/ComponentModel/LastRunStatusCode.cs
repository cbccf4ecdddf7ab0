namespace Obnevio.QuickFields.Agent.ComponentModel
{
    using System;
    using System.Runtime.Serialization;

    /// <summary>
    /// Enumerator values for the last run status of a schedule.
    /// </summary>
    [DataContract]
    [Flags]
    public enum LastRunStatusCode
    {
        /// <summary>
        /// Unknown status - the schedule has not been run.
        /// </summary>
        [EnumMember]
        None = 0x0,

        /// <summary>
        /// Schedule information has been successfully processed.
        /// </summary>
        [EnumMember]
        Success = 0x1,

        /// <summary>
        /// Schedule has completed with errors.
        /// </summary>
        [EnumMember]
        Error = 0x2,

        /// <summary>
        /// The schedule has not found any information to process.
        /// </summary>
        [EnumMember]
        Inactive = 0x4,

        /// <summary>
        /// The schedule was killed by a forced stop.
        /// </summary>
        [EnumMember]
        Killed = 0x8,

        /// <summary>
        /// The schedule was unable to store some information.
        /// </summary>
        [EnumMember]
        Unstored = 0x10,

        /// <summary>
        /// The schedule was unable to find a schedule to be queued and started. (This usually means the schedule name has changed or been removed)
        /// </summary>
        [EnumMember]
        Unidentified = 0x20,

        /// <summary>
        /// The schedule was unable to process some information.
        /// </summary>
        [EnumMember]
        ProcessingError = 0x40,

        /// <summary>
        /// The schedule was unable to store some existing files.
        /// </summary>
        [EnumMember]
        StorageError = 0x80,

        /// <summary>
        /// An unexpected execution error occurs when running the schedule.
        /// </summary>
        [EnumMember]
        NoLogError = 0x100
    }
}
