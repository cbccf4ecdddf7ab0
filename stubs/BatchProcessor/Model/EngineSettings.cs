// Stands in for the batch-processing engine's object model: the named settings of a capture engine, read and written
// through the engine's Properties indexer.
using Interop.BPINTERFACES10Lib;

namespace Obnevio.BatchProcessor.ComponentModel
{
    public partial class EngineSettings
    {
        private readonly IBPEngineEx engine;

        public EngineSettings(IBPEngineEx engine)
        {
            this.engine = engine;
        }

        public object this[string name]
        {
            get { return engine[name]; }
            set { engine[name] = value; }
        }
    }
}
