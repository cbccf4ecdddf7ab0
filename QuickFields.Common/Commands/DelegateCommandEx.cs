using System;
using Microsoft.Practices.Prism.Commands;

namespace Obnevio.QuickFields.Commands
{
    /// <summary>
    /// A toggle command: it can always run, and its second delegate tells whether the toggle is on
    /// (menus and tool buttons show it checked). RaiseIsCheckedChanged tells them it changed.
    /// </summary>
    public class DelegateCommandEx : DelegateCommand, IToggleCommand
    {
        private readonly Func<bool> isChecked;

        public DelegateCommandEx(Action executeMethod, Func<bool> isChecked)
            : base(executeMethod)
        {
            this.isChecked = isChecked;
        }

        public event EventHandler IsCheckedChanged;

        public bool IsChecked()
        {
            return isChecked != null && isChecked();
        }

        public void RaiseIsCheckedChanged()
        {
            IsCheckedChanged?.Invoke(this, EventArgs.Empty);
            RaiseCanExecuteChanged();
        }
    }
}
