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
            // The view model chose its first page (Open, or Account without a server address)
            // before this view and its content region were there: once loaded, an empty region
            // is given that page.
            Loaded += (sender, e) =>
            {
                if (StartContent.Content == null)
                {
                    viewModel.SelectedPage = viewModel.SelectedPage;
                }
            };
        }
    }
}
