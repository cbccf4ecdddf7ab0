/*
 * Code-behind for the metadata view: both constructors load the XAML, and the one taking a
 * DocumentMetadataViewModel also makes that view model the DataContext.
 */
using System.Windows.Controls;
using Obnevio.QuickFields.DocumentModule.ViewModels;

namespace Obnevio.QuickFields.DocumentModule.Views
{
    /// <summary>
    /// Interaction logic for DocumentMetadataView.xaml
    /// </summary>
    public partial class DocumentMetadataView : UserControl
    {
        public DocumentMetadataView()
        {
            InitializeComponent();
        }

        public DocumentMetadataView(DocumentMetadataViewModel viewModel) : this()
        {
            this.DataContext = viewModel;
        }
    }
}
