// Stands in for the maker's designer library: Obnevio.Project.BaseProject, the designer's main form and its
// command manager, as the script API uses them.
using System;
using System.Windows.Forms;

namespace Obnevio.Project
{
    public static partial class BaseProject
    {
        private static readonly CommandManager commandManager = new CommandManager();

        /// <summary>
        /// The project's active form (the owner of dialogs); null when the program shows none.
        /// </summary>
        public static Form ActiveForm { get; set; }

        public static CommandManager CommandManager
        {
            get { return commandManager; }
        }

        public static void ShowErrorMessage(Exception ex)
        {
            ShowErrorMessage(ex, false);
        }
    }
}
