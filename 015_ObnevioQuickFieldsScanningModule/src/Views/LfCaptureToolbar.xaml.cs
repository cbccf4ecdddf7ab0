/*
 * Shows the repository capture engine's toolbar, with bindings working against the injected view
 * model.
 */
using System.Windows.Controls;
using Obnevio.QuickFields.ScanningModule.ViewModels;

namespace Obnevio.QuickFields.ScanningModule.Views
{
    /// <summary>
    /// The repository capture engine's toolbar.
    /// </summary>
    public partial class LfCaptureToolbar : UserControl
    {
        public LfCaptureToolbar(LfCaptureViewModel viewModel)
        {
            // Set before InitializeComponent, so bindings made while the markup loads already see
            // the view model.
            this.DataContext = viewModel;
            InitializeComponent();
        }
    }
}
