namespace Obnevio.QuickFields.Agent.ComponentModel
{
    using System;
    using System.Runtime.Serialization;

    /// <summary>
    /// Describes flags detailing log parts that are present or missing in details
    /// </summary>
    [Serializable]
    [DataContract]
    [Flags]
    public enum InstanceDetailsFlags
    {
        /// <summary>
        /// No flags
        /// </summary>
        [EnumMember]
        None = 0x0,

        /// <summary>
        /// Instance has a log
        /// </summary>
        [EnumMember]
        HasLog = 0x1,

        /// <summary>
        /// Instance has a monitor
        /// </summary>
        [EnumMember]
        HasMonitor = 0x2,

        /// <summary>
        /// Instance has errors
        /// </summary>
        [EnumMember]
        HasError = 0x4,

        /// <summary>
        /// Instance has summary
        /// </summary>
        [EnumMember]
        HasSummary = 0x8,

        /// <summary>
        /// Instance has results
        /// </summary>
        [EnumMember]
        HasResults = 0x10,
    }
}
