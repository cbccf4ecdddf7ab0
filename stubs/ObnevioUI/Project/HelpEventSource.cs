// Stands in for the maker's designer library: where a help request came from.
namespace Obnevio.Project
{
    public enum HelpEventSource
    {
        F1Key,
        Button
    }
}
