using System;

namespace Obnevio.QuickFields.Scripting
{
    /// <summary>
    /// Processing Script Environment.
    /// </summary>
    [Serializable]
    internal class ProcessingScriptEnvironment : ScriptingEnvironment
    {
        /// <summary>
        /// Initializes a new instance of the ProcessingScriptEnvironment class.
        /// </summary>
        public ProcessingScriptEnvironment()
        {
            // Registers this instance with the base environment at construction time.
            SetEnvironment(this);
        }
    }
}
