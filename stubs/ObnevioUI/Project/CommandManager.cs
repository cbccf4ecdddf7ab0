// Stands in for the maker's designer library: Obnevio.Project.CommandManager, the program's commands by category
// and id.
using System;
using System.Collections.Generic;

namespace Obnevio.Project
{
    public partial class CommandManager
    {
        private readonly Dictionary<string, Command> commands = new Dictionary<string, Command>(StringComparer.OrdinalIgnoreCase);

        /// <summary>
        /// The command with that category and id, or null when there is none.
        /// </summary>
        public Command this[string category, string id]
        {
            get
            {
                Command command;
                return commands.TryGetValue(Key(category, id), out command) ? command : null;
            }
        }

        public void Add(Command command)
        {
            commands[Key(command.Category, command.Id)] = command;
        }

        private static string Key(string category, string id)
        {
            return (category ?? string.Empty) + "\n" + id;
        }
    }
}
