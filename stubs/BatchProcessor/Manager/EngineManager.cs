// Stands in for the batch-processing engine's object model: the session's capture-engine manager: the engine
// selected for the session and whether it is running.
using Obnevio.BatchProcessor.ComponentModel;

namespace Obnevio.BatchProcessor
{
    public partial class EngineManager
    {
        /// <summary>
        /// The engine selected for the session; null when none is.
        /// </summary>
        public EngineProxy CurrentEngine { get; set; }

        public string CurrentEngineName
        {
            get { return CurrentEngine == null ? string.Empty : CurrentEngine.Name; }
        }

        /// <summary>
        /// Whether the selected engine has been started and not stopped.
        /// </summary>
        public bool IsEngineRunning
        {
            get { return CurrentEngine != null && CurrentEngine.IsRunning; }
        }
    }
}
