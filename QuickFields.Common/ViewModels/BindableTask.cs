/*
 * Wraps a task for data binding. The properties read the task's state directly, and a continuation
 * registered in the constructor raises change notices once when the task ends, whatever its
 * outcome. The continuation uses the synchronization context current at construction, so notices
 * reach the UI thread when the wrapper is made there. A task that is already complete when wrapped
 * gets no continuation and raises no notices, so callers check its state right after constructing
 * it, as the view models below do.
 */
using System;
using System.ComponentModel;
using System.Threading;
using System.Threading.Tasks;

namespace Obnevio.QuickFields.ViewModels
{
    /// <summary>
    /// A task a view binds to: its result and state, with change notices when it ends (on the
    /// synchronization context it was wrapped on, if any). A task handed in unstarted runs when
    /// <see cref="StartTask"/> is called.
    /// </summary>
    public class BindableTask<T> : INotifyPropertyChanged
    {
        public BindableTask(Task<T> task)
        {
            Task = task;
            if (!task.IsCompleted)
            {
                TaskScheduler scheduler = SynchronizationContext.Current != null
                    ? TaskScheduler.FromCurrentSynchronizationContext()
                    : TaskScheduler.Default;
                task.ContinueWith(t => NotifyCompleted(), CancellationToken.None, TaskContinuationOptions.None, scheduler);
            }
        }

        public event PropertyChangedEventHandler PropertyChanged;

        public Task<T> Task { get; private set; }

        /// <summary>
        /// Returns the default value instead of throwing while the task runs, faults or is
        /// cancelled.
        /// </summary>
        public T Result => IsSuccessfullyCompleted ? Task.Result : default(T);

        public TaskStatus Status => Task.Status;

        public bool IsCompleted => Task.IsCompleted;

        public bool IsNotCompleted => !Task.IsCompleted;

        public bool IsSuccessfullyCompleted => Task.Status == TaskStatus.RanToCompletion;

        public bool IsCanceled => Task.IsCanceled;

        public bool IsFaulted => Task.IsFaulted;

        public AggregateException Exception => Task.Exception;

        /// <summary>
        /// Gives the message of the first inner exception only.
        /// </summary>
        public string ErrorMessage => Exception?.InnerException?.Message;

        /// <summary>
        /// Starts the task if it was handed in unstarted.
        /// </summary>
        public void StartTask()
        {
            // A task from an async method is already started, so this does nothing for it.
            if (Task.Status == TaskStatus.Created)
            {
                Task.Start();
            }
        }

        public Task ContinueWith(Action<Task<T>> continuation)
        {
            return Task.ContinueWith(continuation);
        }

        private void NotifyCompleted()
        {
            OnPropertyChanged(nameof(Status));
            OnPropertyChanged(nameof(IsCompleted));
            OnPropertyChanged(nameof(IsNotCompleted));
            // Only the properties that fit the actual outcome are announced, so listeners waiting
            // on IsSuccessfullyCompleted or Result hear nothing on a fault or cancellation.
            if (Task.IsCanceled)
            {
                OnPropertyChanged(nameof(IsCanceled));
            }
            else if (Task.IsFaulted)
            {
                OnPropertyChanged(nameof(IsFaulted));
                OnPropertyChanged(nameof(Exception));
                OnPropertyChanged(nameof(ErrorMessage));
            }
            else
            {
                OnPropertyChanged(nameof(IsSuccessfullyCompleted));
                OnPropertyChanged(nameof(Result));
            }
        }

        private void OnPropertyChanged(string propertyName)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }
    }
}
