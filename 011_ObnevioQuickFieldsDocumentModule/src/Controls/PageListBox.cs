/*
 * A ListBoxEx whose generated item containers are PageListBoxItem instances. Through its
 * IBoundProperties interface, each container tells VirtualizingWrapPanel that IsSelected is its
 * bound property.
 */
using Obnevio.QuickFields.Controls;
using Obnevio.QuickFields.DocumentModule.ViewModels;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Automation.Peers;
using System.Windows.Controls;


namespace Obnevio.QuickFields.DocumentModule.Controls
{
    /// <summary>
    /// This <see cref="ListBox"/> is used to display a list of <see cref="PageViewModel"/> objects.
    /// </summary>
    public class PageListBox : ListBoxEx
    {
        public class PageListBoxItem : ListBoxItemEx, VirtualizingWrapPanel.IBoundProperties
        {
            /// <summary>
            /// Only IsSelected is listed, and a new array is returned on each call.
            /// </summary>
            public IEnumerable<DependencyProperty> GetBoundProperties()
            {
                return new[] { IsSelectedProperty };
            }
        }

        /// <summary>
        /// This override makes every generated container a PageListBoxItem.
        /// </summary>
        protected override DependencyObject GetContainerForItemOverride()
        {
            return new PageListBoxItem();
        }
    }
}
