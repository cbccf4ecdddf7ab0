// Stand-in for System.Windows.Interactivity.InvokeCommandAction: runs a command (Command, or the ICommand property
// CommandName of the associated object) with CommandParameter when its trigger fires.
using System.Reflection;
using System.Windows.Input;

namespace System.Windows.Interactivity
{
    public sealed class InvokeCommandAction : TriggerAction<DependencyObject>
    {
        public static readonly DependencyProperty CommandProperty =
            DependencyProperty.Register("Command", typeof(ICommand), typeof(InvokeCommandAction), null);

        public static readonly DependencyProperty CommandParameterProperty =
            DependencyProperty.Register("CommandParameter", typeof(object), typeof(InvokeCommandAction), null);

        public string CommandName { get; set; }

        public ICommand Command
        {
            get { return (ICommand)GetValue(CommandProperty); }
            set { SetValue(CommandProperty, value); }
        }

        public object CommandParameter
        {
            get { return GetValue(CommandParameterProperty); }
            set { SetValue(CommandParameterProperty, value); }
        }

        protected override void Invoke(object parameter)
        {
            if (AssociatedObject == null)
            {
                return;
            }
            ICommand command = ResolveCommand();
            if (command != null && command.CanExecute(CommandParameter))
            {
                command.Execute(CommandParameter);
            }
        }

        private ICommand ResolveCommand()
        {
            if (Command != null)
            {
                return Command;
            }
            if (string.IsNullOrEmpty(CommandName))
            {
                return null;
            }
            PropertyInfo property = AssociatedObject.GetType().GetProperty(CommandName, BindingFlags.Public | BindingFlags.Instance);
            if (property != null && typeof(ICommand).IsAssignableFrom(property.PropertyType))
            {
                return (ICommand)property.GetValue(AssociatedObject, null);
            }
            return null;
        }
    }
}
