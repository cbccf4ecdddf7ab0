using System;
using System.Diagnostics;

namespace Obnevio.QuickFields.Runtime
{
    /// <summary>
    /// Traces one step of the pipeline for an item: written to <see cref="Trace"/> with its duration when disposed.
    /// </summary>
    internal sealed class RuntimeTrace : IDisposable
    {
        private readonly string step;
        private readonly string itemID;
        private readonly string details;
        private readonly Stopwatch stopwatch = Stopwatch.StartNew();

        private RuntimeTrace(string step, string itemID, string details)
        {
            this.step = step;
            this.itemID = itemID;
            this.details = details;
        }

        public static IDisposable Create(string step, string itemID, string details = null)
        {
            return new RuntimeTrace(step, itemID, details);
        }

        public void Dispose()
        {
            Trace.WriteLine(string.Format("{0} {1} {2} ms {3}", step, itemID, stopwatch.ElapsedMilliseconds, details), "QuickFields.Runtime");
        }
    }
}
