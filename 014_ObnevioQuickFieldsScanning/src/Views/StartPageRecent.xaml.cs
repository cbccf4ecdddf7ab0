using System.Windows;
using System.Windows.Controls;

namespace Obnevio.QuickFields.Scanning.Views
{
    /// <summary>
    /// Interaction logic for StartPageRecent.xaml
    /// </summary>
    public partial class StartPageRecent : UserControl
    {
        /// <summary>
        /// Constructor
        /// </summary>
        public StartPageRecent()
        {
            // No DataContext is set here, so this view takes the one inherited from its parent.
            InitializeComponent();
        }
    }
}
