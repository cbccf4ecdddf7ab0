// Stands in for the batch-processing engine's object model: the capture engine as its proxy hands it out: the COM
// engine with its named settings (Properties["NAME"]).
using Interop.BPINTERFACES10Lib;

namespace Obnevio.BatchProcessor.ComponentModel
{
    public partial class EngineObject
    {
        private readonly IBPEngineEx engine;
        private readonly EngineSettings properties;

        public EngineObject(IBPEngineEx engine)
        {
            this.engine = engine;
            properties = new EngineSettings(engine);
        }

        public IBPEngineEx Engine
        {
            get { return engine; }
        }

        public EngineSettings Properties
        {
            get { return properties; }
        }
    }
}
