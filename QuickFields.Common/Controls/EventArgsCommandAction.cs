using System.Windows;
using System.Windows.Input;
using System.Windows.Interactivity;

namespace Obnevio.QuickFields.Controls
{
    /// <summary>
    /// Runs a command with the event's arguments as its parameter (for view models that read
    /// the added and removed items of a SelectionChanged event).
    /// </summary>
    public class EventArgsCommandAction : TriggerAction<DependencyObject>
    {
        public static readonly DependencyProperty CommandProperty =
            DependencyProperty.Register("Command", typeof(ICommand), typeof(EventArgsCommandAction));

        public ICommand Command
        {
            get { return (ICommand)GetValue(CommandProperty); }
            set { SetValue(CommandProperty, value); }
        }

        protected override void Invoke(object parameter)
        {
            ICommand command = Command;
            if (command != null && command.CanExecute(parameter))
            {
                command.Execute(parameter);
            }
        }
    }
}
