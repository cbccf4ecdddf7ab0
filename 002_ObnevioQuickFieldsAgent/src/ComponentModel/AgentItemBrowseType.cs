namespace Obnevio.QuickFields.Agent.ComponentModel
{
    using System.Runtime.Serialization;

    /// <summary>
    /// Describes an agent item browse type
    /// </summary>
    [DataContract]
    public enum AgentItemBrowseType
    {
        /// <summary>
        /// A file system folder
        /// </summary>
        [EnumMember]
        Folder,

        /// <summary>
        /// A session file
        /// </summary>
        [EnumMember]
        Session,

        /// <summary>
        /// A logical drive containing folders and files
        /// </summary>
        [EnumMember]
        LogicalDrive,

        /// <summary>
        /// A recent session file
        /// </summary>
        [EnumMember]
        RecentSession,

        /// <summary>
        /// A folder of recent session files
        /// </summary>
        [EnumMember]
        RecentSessions,

        /// <summary>
        /// The computer where logical drives reside
        /// </summary>
        [EnumMember]
        MyComputer
    }
}
