using System.Collections.Generic;
using Microsoft.Practices.Prism.Commands;

namespace Obnevio.QuickFields.Commands
{
    /// <summary>
    /// A composite command whose executions can be held back: while suspended, each Execute is
    /// queued, and ResumeExecution runs the queued ones in order (for a view that is not ready
    /// yet to take them).
    /// </summary>
    public class QueuedCompositeCommand : CompositeCommand
    {
        private readonly Queue<object> queued = new Queue<object>();
        private readonly object sync = new object();
        private bool isSuspended;

        public bool IsSuspended
        {
            get
            {
                lock (sync)
                {
                    return isSuspended;
                }
            }
        }

        public void SuspendExecution()
        {
            lock (sync)
            {
                isSuspended = true;
            }
        }

        public void ResumeExecution()
        {
            while (true)
            {
                object parameter;
                lock (sync)
                {
                    if (queued.Count == 0)
                    {
                        isSuspended = false;
                        return;
                    }
                    parameter = queued.Dequeue();
                }
                base.Execute(parameter);
            }
        }

        public override void Execute(object parameter)
        {
            lock (sync)
            {
                if (isSuspended)
                {
                    queued.Enqueue(parameter);
                    return;
                }
            }
            base.Execute(parameter);
        }
    }
}
