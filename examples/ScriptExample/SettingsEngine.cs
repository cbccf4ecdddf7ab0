/*
 * Implements the engine interface with a dictionary of settings, while its start, stop, initialize
 * and dialog methods do nothing.
 */
using System.Collections.Generic;
using Interop.BPINTERFACES10Lib;

namespace ScriptExample
{
    /// <summary>
    /// The capture engine of the example's session: only its settings, which the engine details read.
    /// </summary>
    internal class SettingsEngine : IBPEngineEx
    {
        private readonly Dictionary<string, object> settings = new Dictionary<string, object>();

        public string XML
        {
            get { return string.Empty; }
        }

        public object this[string Name]
        {
            // Reading a name that was never set throws KeyNotFoundException, while setting one
            // adds or replaces it.
            get { return settings[Name]; }
            set { settings[Name] = value; }
        }

        public object GetPropertyNames()
        {
            // This is a copy of the current names as a string array, returned as object.
            return new List<string>(settings.Keys).ToArray();
        }

        public void ShowDialog(DialogExTypeEnum bpDialog, int windowHandle)
        {
        }

        public void Initialize(int reserved)
        {
        }

        public void StartEngine()
        {
        }

        public void StopEngine()
        {
        }

        public bool SinglePage { get; set; }

        public string Culture { get; set; }
    }
}
