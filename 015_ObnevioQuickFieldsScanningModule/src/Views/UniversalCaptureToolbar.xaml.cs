/*
 * Shows the folder import engine's toolbar. The container passes in its single registered view
 * model.
 */
using System.Windows.Controls;
using Obnevio.QuickFields.ScanningModule.ViewModels;

namespace Obnevio.QuickFields.ScanningModule.Views
{
    /// <summary>
    /// The folder import engine's toolbar.
    /// </summary>
    public partial class UniversalCaptureToolbar : UserControl
    {
        public UniversalCaptureToolbar(UniversalCaptureViewModel viewModel)
        {
            // Assigned first, so the markup's bindings resolve against the view model as it loads.
            this.DataContext = viewModel;
            InitializeComponent();
        }
    }
}
