namespace Obnevio.QuickFields.Agent.ComponentModel
{
    using System.Runtime.Serialization;

    /// <summary>
    /// Enumerator of what parts of the output log are for a particular instance.
    /// </summary>
    [DataContract]
    public enum OutputLogPart
    {
        /// <summary>
        /// Gets the general log output
        /// </summary>
        [EnumMember]
        Log = 0x0,

        /// <summary>
        /// Gets the instance summary
        /// </summary>
        [EnumMember]
        Summary = 0x1,

        /// <summary>
        /// Gets all error output
        /// </summary>
        [EnumMember]
        Errors = 0x2,

        /// <summary>
        /// Gets all system monitor output
        /// </summary>
        [EnumMember]
        Monitor = 0x3
    }
}
