using System;
using System.Windows.Input;

namespace Obnevio.QuickFields.Commands
{
    /// <summary>
    /// A command with a checked state (a pane toggle): the ribbon's toggle button shows it.
    /// </summary>
    public interface IToggleCommand : ICommand
    {
        event EventHandler IsCheckedChanged;

        bool IsChecked();
    }
}
