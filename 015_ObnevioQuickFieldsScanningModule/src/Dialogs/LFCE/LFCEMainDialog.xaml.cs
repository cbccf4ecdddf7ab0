using Microsoft.Practices.Prism.Interactivity.InteractionRequest;
using Obnevio.QuickFields.ScanningModule.Dialogs.LFCE.ViewModels;
using Obnevio.QuickFields.ViewModels;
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
            // The move actions raise PostProcessingViewModel.AddFieldsRequest, a static the first
            // post-processing page makes and all later ones share. The dialog (made once, and shown
            // again at each opening) holds its one trigger, which the XAML reads as it loads, so the
            // request is made here when no page has made it yet; the pages then keep this one.
            if (PostProcessingViewModel.AddFieldsRequest == null)
            {
                PostProcessingViewModel.AddFieldsRequest = new InteractionRequest<ChooseFieldsViewModel>();
            }
            // DataContext is set before InitializeComponent, so bindings declared in the XAML
            // resolve against this view model when the markup loads.
            this.DataContext = new LFCEDialogViewModel();
            InitializeComponent();
        }
    }
}
