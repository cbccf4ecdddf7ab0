// Stand-in for Microsoft.Practices.EnterpriseLibrary.Logging.Tracer: writes a start entry when created and an end
// entry (with the elapsed time) when disposed, in the operation's category, under its own activity id.
namespace Microsoft.Practices.EnterpriseLibrary.Logging
{
    using System;
    using System.Diagnostics;

    public class Tracer : IDisposable
    {
        private readonly string operation;
        private readonly Guid activityId;
        private readonly LogWriter writer;
        private readonly Stopwatch stopwatch = Stopwatch.StartNew();
        private bool disposed;

        public Tracer(string operation, Guid activityId, LogWriter writer)
        {
            this.operation = operation;
            this.activityId = activityId;
            this.writer = writer;
            writer.Write("Start Trace: Activity '" + activityId + "'", operation, 5, 1, TraceEventType.Start);
        }

        public void Dispose()
        {
            if (!disposed)
            {
                disposed = true;
                writer.Write("End Trace: Activity '" + activityId + "' (" + stopwatch.ElapsedMilliseconds + " ms)", operation, 5, 1, TraceEventType.Stop);
            }
        }
    }
}
