using System.Windows.Controls;
using CommonServiceLocator;
using Obnevio.QuickFields.Scanning.ViewModels;

namespace Obnevio.QuickFields.Scanning.Views
{
    /// <summary>
    /// The options dialog's content, on the one options view model the bootstrapper registers.
    /// </summary>
    public partial class OptionsPopup : UserControl
    {
        public OptionsPopup()
        {
            DataContext = ServiceLocator.Current.GetInstance<OptionsViewModel>();
            InitializeComponent();
        }
    }
}
