using System;
using System.Linq;
using System.Windows.Input;
using Microsoft.Practices.Prism.Commands;

namespace Obnevio.QuickFields.Commands
{
    /// <summary>
    /// A composite command with a checked state: checked when a registered toggle command is;
    /// a registered toggle's change is passed on.
    /// </summary>
    public class ToggleCompositeCommand : CompositeCommand, IToggleCommand
    {
        public event EventHandler IsCheckedChanged;

        public new void RegisterCommand(ICommand command)
        {
            base.RegisterCommand(command);
            var toggle = command as IToggleCommand;
            if (toggle != null)
            {
                toggle.IsCheckedChanged += (sender, e) => IsCheckedChanged?.Invoke(this, e);
                IsCheckedChanged?.Invoke(this, EventArgs.Empty);
            }
        }

        public bool IsChecked()
        {
            return RegisteredCommands.OfType<IToggleCommand>().Any(c => c.IsChecked());
        }
    }
}
