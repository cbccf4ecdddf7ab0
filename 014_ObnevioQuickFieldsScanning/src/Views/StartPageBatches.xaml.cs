using System.Windows;
using System.Windows.Controls;

using Obnevio.QuickFields.Scanning.ViewModels;

namespace Obnevio.QuickFields.Scanning.Views
{
    /// <summary>
    /// Interaction logic for StartPageBatches.xaml
    /// </summary>
    public partial class StartPageBatches : UserControl
    {
        /// <summary>
        /// Constructor
        /// </summary>
        public StartPageBatches()
        {
            // No DataContext is set here, so this view takes the one inherited from its parent.
            InitializeComponent();
        }
    }
}
