/*
 * Queues tasks in a linked list under its own lock and drains them on thread-pool work items,
 * starting a new work item only while fewer than the limit are active. Each work item takes tasks
 * from the front until the list is empty, so tasks start in the order they were queued. Inline
 * execution is allowed only on a thread that is already draining the list. A task still in the
 * list is removed first, so it cannot run twice.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;

namespace Obnevio.QuickFields.Utilities
{
    /// <summary>
    /// Runs queued tasks on the thread pool, at most the given number at a time, in queue order.
    /// </summary>
    public class LimitedConcurrencyLevelTaskScheduler : TaskScheduler
    {
        private readonly LinkedList<Task> tasks = new LinkedList<Task>();
        private readonly int maxDegreeOfParallelism;
        /// <summary>
        /// Number of work items queued or running. It is changed only under the lock on tasks, so
        /// it never exceeds the limit.
        /// </summary>
        private int running;

        /// <summary>
        /// Set per thread, only while that thread is inside RunQueuedTasks.
        /// </summary>
        [ThreadStatic]
        private static bool isProcessingItems;

        public LimitedConcurrencyLevelTaskScheduler(int maxDegreeOfParallelism)
        {
            if (maxDegreeOfParallelism < 1)
            {
                throw new ArgumentOutOfRangeException(nameof(maxDegreeOfParallelism));
            }
            this.maxDegreeOfParallelism = maxDegreeOfParallelism;
        }

        public sealed override int MaximumConcurrencyLevel => maxDegreeOfParallelism;

        protected sealed override void QueueTask(Task task)
        {
            lock (tasks)
            {
                tasks.AddLast(task);
                // With a limit of 2 and three tasks queued at once, the first two calls start work
                // items. The third only joins the list, where a running work item picks it up.
                if (running < maxDegreeOfParallelism)
                {
                    running++;
                    ThreadPool.UnsafeQueueUserWorkItem(_ => RunQueuedTasks(), null);
                }
            }
        }

        protected sealed override bool TryExecuteTaskInline(Task task, bool taskWasPreviouslyQueued)
        {
            if (!isProcessingItems)
            {
                return false;
            }
            if (taskWasPreviouslyQueued && !TryDequeue(task))
            {
                return false;
            }
            return TryExecuteTask(task);
        }

        protected sealed override bool TryDequeue(Task task)
        {
            lock (tasks)
            {
                return tasks.Remove(task);
            }
        }

        protected sealed override IEnumerable<Task> GetScheduledTasks()
        {
            lock (tasks)
            {
                return tasks.ToArray();
            }
        }

        private void RunQueuedTasks()
        {
            isProcessingItems = true;
            try
            {
                while (true)
                {
                    Task item;
                    lock (tasks)
                    {
                        if (tasks.Count == 0)
                        {
                            // This is decremented under the same lock as the empty check, so a
                            // task queued after this point sees a free slot and starts a new work
                            // item.
                            running--;
                            break;
                        }
                        item = tasks.First.Value;
                        tasks.RemoveFirst();
                    }
                    // Runs outside the lock, so other threads can queue and dequeue while the task
                    // executes.
                    TryExecuteTask(item);
                }
            }
            finally
            {
                isProcessingItems = false;
            }
        }
    }
}
