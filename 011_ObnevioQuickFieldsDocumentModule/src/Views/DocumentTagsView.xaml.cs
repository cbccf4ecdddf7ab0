/*
 * Code-behind that binds a DocumentTagsViewModel and mirrors the Prism region context into its
 * SharedInfo. The value is read once in the constructor and again on every change of the context's
 * Value.
 */
using Microsoft.Practices.Prism.Regions;
using Obnevio.QuickFields.Controls;
using Obnevio.QuickFields.DocumentModule.ViewModels;
using Microsoft.Practices.Prism;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;

namespace Obnevio.QuickFields.DocumentModule.Views
{
    /// <summary>
    /// Interaction logic for DocumentTagsView.xaml
    /// </summary>
    public partial class DocumentTagsView : UserControl
    {
        public DocumentTagsView()
        {
            InitializeComponent();
        }

        public DocumentTagsView(DocumentTagsViewModel viewModel) : this()
        {
            this.DataContext = viewModel;

            // The handler is attached before the first read, and together the two keep SharedInfo
            // equal to the current context value.
            ObservableObject<object> context = (ObservableObject<object>)RegionContext.GetObservableContext(this);
            context.PropertyChanged += RegionContext_PropertyChanged;
            ((DocumentTagsViewModel)DataContext).SharedInfo = (SharedMetadataConnectionInfo)context.Value;
        }

        private void RegionContext_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // Only the Value property matters; other notifications leave SharedInfo unchanged.
            if(e.PropertyName == "Value")
            {
                ObservableObject<object> context = (ObservableObject<object>)sender;
                ((DocumentTagsViewModel)DataContext).SharedInfo = (SharedMetadataConnectionInfo)context.Value;
            }
        }
    }
}
