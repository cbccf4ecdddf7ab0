// Stand-in for Prism 5: Microsoft.Practices.Prism.Commands.CompositeCommand, one command that runs all the
// commands registered with it and can execute only when all of them can (optionally only the active ones).
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Windows.Input;

namespace Microsoft.Practices.Prism.Commands
{
    public class CompositeCommand : ICommand
    {
        private readonly List<ICommand> registeredCommands = new List<ICommand>();
        private readonly bool monitorCommandActivity;
        private readonly SynchronizationContext synchronizationContext;
        private readonly EventHandler onRegisteredCommandCanExecuteChangedHandler;

        public CompositeCommand()
        {
            this.onRegisteredCommandCanExecuteChangedHandler = this.OnRegisteredCommandCanExecuteChanged;
            this.synchronizationContext = SynchronizationContext.Current;
        }

        public CompositeCommand(bool monitorCommandActivity)
            : this()
        {
            this.monitorCommandActivity = monitorCommandActivity;
        }

        /// <summary>
        /// Subscribers are held strongly here, unlike Prism 5, which keeps CanExecuteChanged
        /// handlers through weak references, so a subscriber Prism would let be collected stays
        /// alive while this command lives.
        /// </summary>
        public event EventHandler CanExecuteChanged;

        public IList<ICommand> RegisteredCommands
        {
            get
            {
                lock (registeredCommands)
                {
                    return registeredCommands.ToList();
                }
            }
        }

        public virtual void RegisterCommand(ICommand command)
        {
            if (command == null)
            {
                throw new ArgumentNullException("command");
            }
            if (command == this)
            {
                throw new ArgumentException("Cannot register a CompositeCommand in itself.");
            }
            lock (registeredCommands)
            {
                if (registeredCommands.Contains(command))
                {
                    throw new InvalidOperationException("Cannot register the same command twice in the same CompositeCommand.");
                }
                registeredCommands.Add(command);
            }
            command.CanExecuteChanged += onRegisteredCommandCanExecuteChangedHandler;
            OnCanExecuteChanged();
            if (monitorCommandActivity)
            {
                IActiveAware activeAware = command as IActiveAware;
                if (activeAware != null)
                {
                    activeAware.IsActiveChanged += Command_IsActiveChanged;
                }
            }
        }

        public virtual void UnregisterCommand(ICommand command)
        {
            if (command == null)
            {
                throw new ArgumentNullException("command");
            }
            bool removed;
            lock (registeredCommands)
            {
                removed = registeredCommands.Remove(command);
            }
            if (removed)
            {
                command.CanExecuteChanged -= onRegisteredCommandCanExecuteChangedHandler;
                OnCanExecuteChanged();
                if (monitorCommandActivity)
                {
                    IActiveAware activeAware = command as IActiveAware;
                    if (activeAware != null)
                    {
                        activeAware.IsActiveChanged -= Command_IsActiveChanged;
                    }
                }
            }
        }

        /// <summary>True when at least one command should run and every one that should run can.</summary>
        public virtual bool CanExecute(object parameter)
        {
            bool hasEnabledCommandsThatShouldBeExecuted = false;
            foreach (ICommand command in RegisteredCommands)
            {
                if (ShouldExecute(command))
                {
                    if (!command.CanExecute(parameter))
                    {
                        return false;
                    }
                    hasEnabledCommandsThatShouldBeExecuted = true;
                }
            }
            return hasEnabledCommandsThatShouldBeExecuted;
        }

        public virtual void Execute(object parameter)
        {
            Queue<ICommand> commands = new Queue<ICommand>(RegisteredCommands);
            while (commands.Count > 0)
            {
                ICommand command = commands.Dequeue();
                if (ShouldExecute(command))
                {
                    command.Execute(parameter);
                }
            }
        }

        protected virtual bool ShouldExecute(ICommand command)
        {
            IActiveAware activeAware = command as IActiveAware;
            if (monitorCommandActivity && activeAware != null)
            {
                return activeAware.IsActive;
            }
            return true;
        }

        protected virtual void OnCanExecuteChanged()
        {
            EventHandler handler = CanExecuteChanged;
            if (handler == null)
            {
                return;
            }
            if (synchronizationContext != null && synchronizationContext != SynchronizationContext.Current)
            {
                synchronizationContext.Post(state => handler(this, EventArgs.Empty), null);
            }
            else
            {
                handler(this, EventArgs.Empty);
            }
        }

        private void OnRegisteredCommandCanExecuteChanged(object sender, EventArgs e)
        {
            OnCanExecuteChanged();
        }

        private void Command_IsActiveChanged(object sender, EventArgs e)
        {
            OnCanExecuteChanged();
        }
    }
}
