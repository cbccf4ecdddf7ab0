namespace Obnevio.QuickFields.Connection
{
    using Microsoft.Practices.EnterpriseLibrary.Logging;
    using System;

    /// <summary>
    /// Traces an operation through the logging application block.
    /// </summary>
    public class ELTracer : ITracer
    {
        private Tracer tracer;

        public ELTracer(string operation, LogWriter logWriter)
        {
            // Each tracer gets a fresh activity id, so entries of separate traces are not grouped
            // together.
            tracer = new Tracer(operation, Guid.NewGuid(), logWriter);
        }

        /// <summary>
        /// Stops the enterprise tracer.
        /// </summary>
        public override void Dispose()
        {
            // base.Dispose is not called, so LogStopTrace does not run here. The Tracer writes its
            // own end entry when disposed.
            if (tracer != null)
            {
                tracer.Dispose();
            }
        }
    }
}
