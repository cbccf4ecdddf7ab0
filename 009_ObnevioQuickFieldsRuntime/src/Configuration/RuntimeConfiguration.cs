using System.Collections.Generic;

namespace Obnevio.QuickFields.Runtime
{
    /// <summary>
    /// The settings every runtime configuration has.
    /// </summary>
    public abstract class RuntimeConfiguration
    {
        protected RuntimeConfiguration()
        {
            Variables = new List<KeyValuePair<string, string>>();
        }

        public string Name { get; set; }

        /// <summary>
        /// The folder the process engine writes its files to.
        /// </summary>
        public string OutputDirectory { get; set; }

        /// <summary>
        /// The session variables (name and value) handed to the processes.
        /// </summary>
        public List<KeyValuePair<string, string>> Variables { get; private set; }
    }
}
