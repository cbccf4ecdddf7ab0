/*
 * Base for disposable tracers: the constructor calls LogStartTrace and Dispose calls LogStopTrace,
 * both empty hooks that subclasses may override.
 */
namespace Obnevio.QuickFields.Connection
{
    using System;

    public abstract class ITracer: IDisposable
    {
        public ITracer()
        {
            LogStartTrace();
        }

        /// <summary>
        /// Stops tracer.
        /// </summary>
        public virtual void Dispose()
        {
            LogStopTrace();
        }

        protected virtual void LogStartTrace() { }

        protected virtual void LogStopTrace() { }
    }
}
