// Stands in for the maker's designer library: Obnevio.Project.Command, a program command (menu, toolbar, script)
// that runs its handler when clicked.
using Obnevio.Project.Design;

namespace Obnevio.Project
{
    public partial class Command
    {
        public Command(string category, string id, CommandHandler handler)
        {
            Category = category ?? string.Empty;
            Id = id;
            Handler = handler;
        }

        public string Category { get; private set; }

        public string Id { get; private set; }

        public CommandHandler Handler { get; private set; }

        public void Click(object sender, object userData, CommandSource source)
        {
            if (Handler != null)
                Handler(sender, userData, source);
        }
    }
}
