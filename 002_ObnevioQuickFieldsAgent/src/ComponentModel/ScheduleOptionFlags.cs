namespace Obnevio.QuickFields.Agent.ComponentModel
{
    using System;
    using System.Runtime.Serialization;

    /// <summary>
    /// Enumerator of a schedules options.
    /// </summary>
    [Flags]
    [DataContract]
    [Serializable]
    public enum ScheduleOptionFlags
    {
        /// <summary>
        /// When set, does not limit the schedule to anything.
        /// </summary>
        [EnumMember]
        None = 0x0,

        /// <summary>
        /// When set, instructs the schedule to scan objects.
        /// </summary>
        [EnumMember]
        ScanPages = 0x1,

        /// <summary>
        /// When set, instructs the schedule to store documents.
        /// </summary>
        [EnumMember]
        StoreDocuments = 0x2,

        /// <summary>
        /// When set, instructs the schedule to send an email on process complete.
        /// </summary>
        [EnumMember]
        SendsEmail = 0x10,

        /// <summary>
        /// When set, instructs the schedule to send an email on encountering an error.
        /// </summary>
        [EnumMember]
        SendEmailOnErrors = 0x20,

        /// <summary>
        /// When set, instructs the schedule to send an email if no documents are received.
        /// </summary>
        [EnumMember]
        SendEmailIfInactive = 0x40,

        /// <summary>
        /// When set, instructs the schedule to start a separate task after the process is complete.
        /// </summary>
        [EnumMember]
        StartTask = 0x100,

        /// <summary>
        /// When set, instructs the schedule to start a separate task if an error is encountered.
        /// </summary>
        [EnumMember]
        StartTaskIfError = 0x200,

        /// <summary>
        /// When set, instructs the schedule to start a separate task if an inactive state is encountered.
        /// </summary>
        [EnumMember]
        StartTaskIfInactive = 0x400,
    }
}
