using Obnevio.QuickFields.ScanningModule.Dialogs.LFCE.ViewModels;
using System.Windows;
using System.Windows.Controls;

namespace Obnevio.QuickFields.ScanningModule.Dialogs.LFCE
{
    /// <summary>
    /// Interaction logic for LFCEMainDialog.xaml
    /// </summary>
    public partial class LFCEMainDialog : UserControl
    {
        public LFCEMainDialog()
        {
            // DataContext is set before InitializeComponent, so bindings declared in the XAML
            // resolve against this view model when the markup loads.
            this.DataContext = new LFCEDialogViewModel();
            InitializeComponent();
        }
    }
}
