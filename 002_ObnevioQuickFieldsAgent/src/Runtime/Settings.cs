namespace Obnevio.QuickFields.Agent.Runtime
{
    /// <summary>
    /// The agent settings read from Settings.xml in the agent's program files directory.
    /// </summary>
    public class Settings
    {
        /// <summary>
        /// Creates the agent settings.
        /// </summary>
        public static Settings Create()
        {
            return new Settings();
        }
    }
}
