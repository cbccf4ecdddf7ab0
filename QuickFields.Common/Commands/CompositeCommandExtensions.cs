using System.Linq;
using System.Windows.Input;
using Microsoft.Practices.Prism.Commands;

namespace Obnevio.QuickFields.Commands
{
    /// <summary>
    /// The client's additions to composite commands.
    /// </summary>
    public static class CompositeCommandExtensions
    {
        /// <summary>
        /// Unregisters every command registered with the composite command.
        /// </summary>
        public static void UnregisterAllCommands(this CompositeCommand command)
        {
            foreach (ICommand registered in command.RegisteredCommands.ToList())
            {
                command.UnregisterCommand(registered);
            }
        }
    }
}
