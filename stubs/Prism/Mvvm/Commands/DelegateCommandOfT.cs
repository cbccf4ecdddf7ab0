// Stand-in for Prism 5: Microsoft.Practices.Prism.Commands.DelegateCommand<T>, a command whose parameter is
// handed to the action and the can-execute function as T.
using System;

namespace Microsoft.Practices.Prism.Commands
{
    public class DelegateCommand<T> : DelegateCommandBase
    {
        public DelegateCommand(Action<T> executeMethod)
            : this(executeMethod, o => true)
        {
        }

        /// <summary>
        /// Unlike Prism, which throws InvalidCastException when T is a non-nullable value type,
        /// this stub accepts any T.
        /// </summary>
        public DelegateCommand(Action<T> executeMethod, Func<T, bool> canExecuteMethod)
            : base(o => executeMethod((T)o), o => canExecuteMethod((T)o))
        {
            if (executeMethod == null || canExecuteMethod == null)
            {
                throw new ArgumentNullException("executeMethod", "Neither the executeMethod nor the canExecuteMethod delegates can be null.");
            }
        }

        public virtual void Execute(T parameter)
        {
            base.Execute(parameter);
        }

        public virtual bool CanExecute(T parameter)
        {
            return base.CanExecute(parameter);
        }
    }
}
