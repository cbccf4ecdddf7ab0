// Stands in for the batch-processing engine's object model: an open session (name, id, its document classes and its
// capture-engine manager).
using System;
using Obnevio.BatchProcessor.ComponentModel;

namespace Obnevio.BatchProcessor
{
    public partial class BPSession : ISessionItem
    {
        private readonly ClassManager classManager = new ClassManager();
        private readonly EngineManager engineManager = new EngineManager();

        public BPSession(string name)
        {
            Name = name;
            SessionId = Guid.NewGuid();
        }

        /// <summary>
        /// The document classes of the session, in their order.
        /// </summary>
        public ClassManager ClassManager
        {
            get { return classManager; }
        }

        public EngineManager EngineManager
        {
            get { return engineManager; }
        }
    }
}
