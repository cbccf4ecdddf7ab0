using System.Windows.Controls;

namespace Obnevio.QuickFields.Controls
{
    /// <summary>
    /// The item container of <see cref="ListBoxEx"/>.
    /// </summary>
    public class ListBoxItemEx : ListBoxItem
    {
    }
}
