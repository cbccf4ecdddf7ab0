/*
 * Start-page view listing sessions, whose first column stretches to fill whatever width the list
 * has left.
 */
using System.Windows;
using System.Windows.Controls;
using Obnevio.QuickFields.Scanning.ViewModels;

namespace Obnevio.QuickFields.Scanning.Views
{
    public partial class StartPageSessions : UserControl
    {
        public StartPageSessions()
        {
            InitializeComponent();
        }

        private void SessionsList_SizeChanged(object sender, SizeChangedEventArgs e)
        {
            GridView view = SessionsList.View as GridView;
            // Column 0 gets the remaining width: a 400-wide list with a 120-wide second column
            // gives 250; without a GridView nothing changes.
            if (view != null)
                view.Columns[0].Width = SessionsList.ActualWidth - view.Columns[1].Width - 30;
        }
    }
}
