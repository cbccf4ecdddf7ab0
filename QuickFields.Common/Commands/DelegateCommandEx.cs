using System;
using Microsoft.Practices.Prism.Commands;

namespace Obnevio.QuickFields.Commands
{
    /// <summary>
    /// A delegate command whose can-execute delegate doubles as its checked state.
    /// </summary>
    public class DelegateCommandEx : DelegateCommand, IToggleCommand
    {
        private readonly Func<bool> isChecked;

        public DelegateCommandEx(Action executeMethod, Func<bool> isChecked)
            : base(executeMethod, isChecked)
        {
            this.isChecked = isChecked;
        }

        public event EventHandler IsCheckedChanged;

        public bool IsChecked()
        {
            return isChecked();
        }

        public void RaiseIsCheckedChanged()
        {
            IsCheckedChanged?.Invoke(this, EventArgs.Empty);
            RaiseCanExecuteChanged();
        }
    }
}
