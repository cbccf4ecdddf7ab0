using System;

namespace Obnevio.QuickFields.Scripting
{
    /// <summary>
    /// The environment scripts run in (processing, designer); the environment created last is the current one.
    /// </summary>
    [Serializable]
    public abstract class ScriptingEnvironment
    {
        private static ScriptingEnvironment current;

        /// <summary>
        /// Gets the environment scripts currently run in, or null before one is created.
        /// </summary>
        public static ScriptingEnvironment Current
        {
            get { return current; }
        }

        /// <summary>
        /// Makes the given environment the current one.
        /// </summary>
        protected static void SetEnvironment(ScriptingEnvironment environment)
        {
            current = environment;
        }
    }
}
