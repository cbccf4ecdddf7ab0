// Stands in for the batch-processing engine's object model: an open session (name, id, its document classes and its
// capture-engine manager).
using System;
using System.Collections.Generic;
using Obnevio.QuickFields.ComponentModel;

namespace Obnevio.BatchProcessor
{
    public partial class BPSession : ISessionItem
    {
        private readonly List<QFDocumentClass> classManager = new List<QFDocumentClass>();
        private readonly EngineManager engineManager = new EngineManager();

        public BPSession(string name)
        {
            Name = name;
            SessionId = Guid.NewGuid();
        }

        public string Name { get; set; }

        public Guid SessionId { get; set; }

        /// <summary>
        /// The document classes of the session, in their order.
        /// </summary>
        public List<QFDocumentClass> ClassManager
        {
            get { return classManager; }
        }

        public EngineManager EngineManager
        {
            get { return engineManager; }
        }
    }
}
