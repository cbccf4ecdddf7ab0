// Stand-in for Prism 5: Microsoft.Practices.Prism.Commands.DelegateCommand, a parameterless command over an
// action and an optional can-execute function.
using System;

namespace Microsoft.Practices.Prism.Commands
{
    public class DelegateCommand : DelegateCommandBase
    {
        public DelegateCommand(Action executeMethod)
            : this(executeMethod, () => true)
        {
        }

        public DelegateCommand(Action executeMethod, Func<bool> canExecuteMethod)
            : base(o => executeMethod(), o => canExecuteMethod())
        {
            if (executeMethod == null || canExecuteMethod == null)
            {
                throw new ArgumentNullException("executeMethod", "Neither the executeMethod nor the canExecuteMethod delegates can be null.");
            }
        }

        public virtual void Execute()
        {
            Execute(null);
        }

        public virtual bool CanExecute()
        {
            return CanExecute(null);
        }
    }
}
