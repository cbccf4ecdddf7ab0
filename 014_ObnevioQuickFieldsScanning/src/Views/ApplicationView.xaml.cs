using System.Windows.Controls;
using Obnevio.QuickFields.Scanning.ViewModels;

namespace Obnevio.QuickFields.Scanning.Views
{
    /// <summary>
    /// The workspace's view; the ribbon's application menu button leads back to the start page.
    /// </summary>
    public partial class ApplicationView : UserControl
    {
        public ApplicationView()
        {
            InitializeComponent();
            ApplicationMenu.ApplicationMenuClicked += (sender, e) => (DataContext as ShellViewModel)?.ShowStartPageCommand.Execute();
        }
    }
}
