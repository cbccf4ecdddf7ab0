// Stands in for the maker's general library: a control that names its own help topic.
namespace Obnevio.ComponentModel
{
    public interface IHelpTopicID
    {
        string HelpTopicID { get; }
    }
}
