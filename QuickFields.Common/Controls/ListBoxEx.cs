using System.Windows;
using System.Windows.Controls;

namespace Obnevio.QuickFields.Controls
{
    /// <summary>
    /// The client's list box: its items are <see cref="ListBoxItemEx"/> containers, which
    /// derived lists (such as 011's page list) replace with their own.
    /// </summary>
    public class ListBoxEx : ListBox
    {
        protected override DependencyObject GetContainerForItemOverride()
        {
            return new ListBoxItemEx();
        }

        protected override bool IsItemItsOwnContainerOverride(object item)
        {
            return item is ListBoxItemEx;
        }
    }
}
