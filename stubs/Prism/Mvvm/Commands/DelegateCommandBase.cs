// Stand-in for Prism 5: Microsoft.Practices.Prism.Commands.DelegateCommandBase, the ICommand over delegates that
// DelegateCommand and DelegateCommand<T> share; CanExecuteChanged is raised on the thread that made the command.
using System;
using System.Collections.Generic;
using System.Threading;
using System.Windows.Input;

namespace Microsoft.Practices.Prism.Commands
{
    public abstract class DelegateCommandBase : ICommand, IActiveAware
    {
        private readonly Action<object> executeMethod;
        private readonly Func<object, bool> canExecuteMethod;
        private readonly SynchronizationContext synchronizationContext;
        /// <summary>
        /// Handlers are held by strong references here, so every subscriber stays reachable while
        /// the command lives; Prism's DelegateCommandBase keeps CanExecuteChanged handlers only as
        /// weak references, so a subscriber that is otherwise unreferenced can be collected.
        /// </summary>
        private readonly List<EventHandler> canExecuteChangedHandlers = new List<EventHandler>();
        private bool isActive;

        protected DelegateCommandBase(Action<object> executeMethod, Func<object, bool> canExecuteMethod)
        {
            if (executeMethod == null || canExecuteMethod == null)
            {
                throw new ArgumentNullException("executeMethod", "Neither the executeMethod nor the canExecuteMethod delegates can be null.");
            }
            this.executeMethod = executeMethod;
            this.canExecuteMethod = canExecuteMethod;
            this.synchronizationContext = SynchronizationContext.Current;
        }

        public event EventHandler CanExecuteChanged
        {
            add { lock (canExecuteChangedHandlers) { canExecuteChangedHandlers.Add(value); } }
            remove { lock (canExecuteChangedHandlers) { canExecuteChangedHandlers.Remove(value); } }
        }

        public event EventHandler IsActiveChanged;

        public bool IsActive
        {
            get { return isActive; }
            set
            {
                if (isActive != value)
                {
                    isActive = value;
                    OnIsActiveChanged();
                }
            }
        }

        protected virtual void OnIsActiveChanged()
        {
            EventHandler handler = IsActiveChanged;
            if (handler != null)
            {
                handler(this, EventArgs.Empty);
            }
        }

        protected virtual void OnCanExecuteChanged()
        {
            EventHandler[] handlers;
            lock (canExecuteChangedHandlers)
            {
                handlers = canExecuteChangedHandlers.ToArray();
            }
            if (handlers.Length == 0)
            {
                return;
            }
            if (synchronizationContext != null && synchronizationContext != SynchronizationContext.Current)
            {
                synchronizationContext.Post(state => Invoke(handlers), null);
            }
            else
            {
                Invoke(handlers);
            }
        }

        private void Invoke(EventHandler[] handlers)
        {
            foreach (EventHandler handler in handlers)
            {
                handler(this, EventArgs.Empty);
            }
        }

        public void RaiseCanExecuteChanged()
        {
            OnCanExecuteChanged();
        }

        protected void Execute(object parameter)
        {
            executeMethod(parameter);
        }

        protected bool CanExecute(object parameter)
        {
            return canExecuteMethod(parameter);
        }

        void ICommand.Execute(object parameter)
        {
            Execute(parameter);
        }

        bool ICommand.CanExecute(object parameter)
        {
            return CanExecute(parameter);
        }
    }
}
