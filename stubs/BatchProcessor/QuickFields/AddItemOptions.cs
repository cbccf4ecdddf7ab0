// Stands in for the designer's session model: AddItemOptions, where an item added to the session tree goes.
namespace Obnevio.QuickFields.Runtime
{
    public class AddItemOptions
    {
        public int SuggestedIndex { get; set; } = -1;

        public bool SelectAfterAdd { get; set; } = true;
    }
}
