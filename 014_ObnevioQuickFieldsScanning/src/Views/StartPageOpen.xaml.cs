using Obnevio.QuickFields.Scanning.ViewModels;
using Microsoft.Practices.Prism.Regions;
using System.Windows;
using System.Windows.Controls;

namespace Obnevio.QuickFields.Scanning.Views
{
    /// <summary>
    /// Interaction logic for StartPageOpen.xaml
    /// </summary>
    public partial class StartPageOpen : UserControl
    {
        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="viewModel"></param>
        public StartPageOpen(StartPageOpenViewModel viewModel)
        {
            // The injected view model is set first, so its bindings and the sub-content region
            // resolve against it.
            DataContext = viewModel;
            InitializeComponent();
        }
    }
}
