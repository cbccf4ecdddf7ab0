// Stands in for the maker's designer library: Obnevio.Project.Design.CommandSource, where a command click came from.
namespace Obnevio.Project.Design
{
    public enum CommandSource
    {
        API
    }
}
