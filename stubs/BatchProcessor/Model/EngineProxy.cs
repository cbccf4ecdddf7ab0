// Stands in for the batch-processing engine's object model: the proxy of a capture engine (a COM engine, IBPEngineEx)
// in a session: its name, its running state and the engine object with its settings.
using Interop.BPINTERFACES10Lib;

namespace Obnevio.BatchProcessor.ComponentModel
{
    public partial class EngineProxy
    {
        private readonly EngineObject engineObject;

        public EngineProxy(string name, IBPEngineEx engine)
        {
            Name = name;
            engineObject = new EngineObject(engine);
        }

        public string Name { get; set; }

        /// <summary>
        /// The engine object; its settings are read through Properties.
        /// </summary>
        public EngineObject BPEngineEx
        {
            get { return engineObject; }
        }

        public bool IsRunning { get; private set; }

        /// <summary>
        /// The directory the engine watches for pages; null for an engine that watches none.
        /// </summary>
        public virtual string ScanDirectory
        {
            get { return null; }
        }

        public void StartEngine()
        {
            engineObject.Engine.StartEngine();
            IsRunning = true;
        }

        public void StopEngine()
        {
            engineObject.Engine.StopEngine();
            IsRunning = false;
        }
    }
}
