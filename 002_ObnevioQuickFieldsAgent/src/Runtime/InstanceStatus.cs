namespace Obnevio.QuickFields.Agent.Runtime
{
    using System;
    using System.Runtime.Serialization;

    /// <summary>
    /// Describes runtime status of a schedule instance
    /// </summary>
    [Serializable]
    [DataContract]
    public enum InstanceStatus
    {
        /// <summary>
        /// Schedule instance is undefined
        /// </summary>
        [EnumMember]
        None = 0x0,

        /// <summary>
        /// Schedule instance is running
        /// </summary>
        [EnumMember]
        Running,

        /// <summary>
        /// Schedule instance is queued
        /// </summary>
        [EnumMember]
        Queued,

        /// <summary>
        /// Schedule instance is completed
        /// </summary>
        [EnumMember]
        Completed,

        /// <summary>
        /// Schedule instance was killed
        /// </summary>
        [EnumMember]
        Killed,

        /// <summary>
        /// Schedule instance has an error
        /// </summary>
        [EnumMember]
        Error,

        /// <summary>
        /// Schedule instance finished as an inactive instance
        /// </summary>
        [EnumMember]
        Inactive,

        /// <summary>
        /// Schedule instance was not found
        /// </summary>
        [EnumMember]
        NotFound,

        /// <summary>
        /// Schedule instance is invalid
        /// </summary>
        [EnumMember]
        Invalid
    }
}
