using System.Windows.Controls;
using Obnevio.QuickFields.Scanning.ViewModels;

namespace Obnevio.QuickFields.Scanning.Views
{
    /// <summary>
    /// The start page's About: the program's version and copyright.
    /// </summary>
    public partial class StartPageAbout : UserControl
    {
        public StartPageAbout(StartPageAboutViewModel viewModel)
        {
            DataContext = viewModel;
            InitializeComponent();
        }
    }
}
