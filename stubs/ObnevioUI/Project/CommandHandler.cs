// Stands in for the maker's designer library: the handler a command runs when clicked.
using Obnevio.Project.Design;

namespace Obnevio.Project
{
    /// <summary>
    /// Runs a command: who clicked it, the data handed with the click, and where the click came from.
    /// </summary>
    public delegate void CommandHandler(object sender, object userData, CommandSource source);
}
