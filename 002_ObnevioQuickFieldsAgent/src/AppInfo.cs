namespace Obnevio.QuickFields.Agent
{
    using System;

    /// <summary>
    /// Application information of the agent.
    /// </summary>
    public static class AppInfo
    {
        private static string baseDirectory = AppDomain.CurrentDomain.BaseDirectory;

        /// <summary>
        /// Gets or sets the agent's program files directory, which holds the Schedules,
        /// SessionReferences, SessionLogs, SessionResults and Snapshots folders and Settings.xml.
        /// The host sets it; it defaults to the directory of the running application.
        /// </summary>
        public static string BaseDirectory
        {
            get { return baseDirectory; }
            set { baseDirectory = value; }
        }
    }
}
