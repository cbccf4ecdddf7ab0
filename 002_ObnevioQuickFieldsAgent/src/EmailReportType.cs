namespace Obnevio.QuickFields.Agent
{
    using System;
    using System.Runtime.Serialization;

    /// <summary>
    /// Options to include in email reporting of a schedule instance.
    /// </summary>
    [DataContract]
    [Flags]
    public enum EmailReportType
    {
        /// <summary>
        /// Do not send an email report
        /// </summary>
        [EnumMember]
        None = 0x0,

        /// <summary>
        /// Report on findings traced as Warning
        /// </summary>
        [EnumMember]
        Warnings = 0x1,

        /// <summary>
        /// Report on findings traced as Error
        /// </summary>
        [EnumMember]
        Errors = 0x2,

        /// <summary>
        /// Summarize the entire log output process
        /// </summary>
        [EnumMember]
        All = Int32.MaxValue
    }
}
