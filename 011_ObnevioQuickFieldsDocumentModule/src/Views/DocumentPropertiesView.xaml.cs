/*
 * Code-behind that binds a DocumentPropertiesViewModel and keeps its SharedInfo equal to the Prism
 * region context. The value is copied once at construction, while the handler copies it again
 * whenever the context's Value changes, so the view model follows the host's shared connection
 * information. A right click on a folder node selects that node.
 */
using Microsoft.Practices.Prism.Regions;
using Obnevio.QuickFields.Controls;
using Obnevio.QuickFields.DocumentModule.ViewModels;
using Microsoft.Practices.Prism;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;

namespace Obnevio.QuickFields.DocumentModule.Views
{
    /// <summary>
    /// Interaction logic for DocumentPropertiesView.xaml
    /// </summary>
    public partial class DocumentPropertiesView : UserControl
    {
        /// <summary>
        /// The view-model constructor chains here, so the XAML is loaded before the DataContext and
        /// the region-context handler are set.
        /// </summary>
        public DocumentPropertiesView()
        {
            InitializeComponent();
        }

        public DocumentPropertiesView(DocumentPropertiesViewModel viewModel) : this()
        {
            this.DataContext = viewModel;

            // If the host has not yet set a region context, Value is null and SharedInfo starts as
            // null until the Value change arrives.
            ObservableObject<object> context = (ObservableObject<object>)RegionContext.GetObservableContext(this);
            context.PropertyChanged += RegionContext_PropertyChanged;
            ((DocumentPropertiesViewModel)DataContext).SharedInfo = (SharedMetadataConnectionInfo)context.Value;
        }

        private void RegionContext_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // Only a change of Value carries a new context; other property notifications are
            // ignored.
            if (e.PropertyName == "Value")
            {
                ObservableObject<object> context = (ObservableObject<object>)sender;
                ((DocumentPropertiesViewModel)DataContext).SharedInfo = (SharedMetadataConnectionInfo)context.Value;
            }
        }

        /// <summary>
        /// The folder menu acts on the selected folder, so a right click selects the folder under
        /// the mouse (the innermost node; the event stops there).
        /// </summary>
        private void Folder_MouseRightButtonDown(object sender, MouseButtonEventArgs e)
        {
            ((TreeViewItem)sender).IsSelected = true;
            e.Handled = true;
        }
    }
}
