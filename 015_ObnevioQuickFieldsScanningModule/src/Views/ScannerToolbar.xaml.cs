using System.Windows.Controls;
using Obnevio.QuickFields.ScanningModule.ViewModels;

namespace Obnevio.QuickFields.ScanningModule.Views
{
    /// <summary>
    /// The toolbar of the scanner engines (TWAIN, WIA, ISIS, third-party control).
    /// </summary>
    public partial class ScannerToolbar : UserControl
    {
        public ScannerToolbar(GeneralScannerViewModel viewModel)
        {
            this.DataContext = viewModel;
            InitializeComponent();
        }
    }
}
