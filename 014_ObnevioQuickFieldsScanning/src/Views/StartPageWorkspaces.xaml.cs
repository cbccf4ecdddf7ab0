/*
 * Start-page view listing workspaces, resizing its first column whenever the list's size changes.
 */
using System.Windows;
using System.Windows.Controls;
using Obnevio.QuickFields.Scanning.ViewModels;

namespace Obnevio.QuickFields.Scanning.Views
{
    public partial class StartPageWorkspaces : UserControl
    {
        public StartPageWorkspaces()
        {
            InitializeComponent();
        }

        private void WorkspacesList_SizeChanged(object sender, SizeChangedEventArgs e)
        {
            GridView view = WorkspacesList.View as GridView;
            // The 30 units are kept free beside the second column; at 500 wide with a 150 column,
            // the first becomes 320.
            if (view != null)
                view.Columns[0].Width = WorkspacesList.ActualWidth - view.Columns[1].Width - 30;
        }
    }
}
