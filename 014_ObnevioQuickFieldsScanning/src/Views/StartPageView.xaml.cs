using System.Windows.Controls;
using Obnevio.QuickFields.Scanning.ViewModels;

namespace Obnevio.QuickFields.Scanning.Views
{
    /// <summary>
    /// The start page: New, Open, Account and About in its content region.
    /// </summary>
    public partial class StartPageView : UserControl
    {
        public StartPageView(StartPageViewModel viewModel)
        {
            InitializeComponent();
            Root.DataContext = viewModel;
        }
    }
}
