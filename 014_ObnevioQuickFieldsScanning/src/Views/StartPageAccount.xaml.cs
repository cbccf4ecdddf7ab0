/*
 * Start-page account view that binds to an injected StartPageAccountViewModel and copies the
 * password box's contents into it on every change.
 */
using Obnevio.QuickFields.Scanning.ViewModels;
using Microsoft.Practices.Prism.Regions;
using System.Windows;
using System.Windows.Controls;

namespace Obnevio.QuickFields.Scanning.Views
{
    /// <summary>
    /// Interaction logic for StartPageAccount.xaml
    /// </summary>
    public partial class StartPageAccount : UserControl
    {
        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="viewModel"></param>
        public StartPageAccount(StartPageAccountViewModel viewModel)
        {
            DataContext = viewModel;
            InitializeComponent();
        }

        /// <summary>
        /// PasswordBox.Password is not bindable in WPF, so this handler pushes SecurePassword into
        /// the view model on every edit; a DataContext of another type gives null and throws here.
        /// </summary>
        private void OnPasswordChanged(object sender, RoutedEventArgs args)
        {
            (DataContext as StartPageAccountViewModel).Password = (sender as PasswordBox).SecurePassword;
        }
    }
}
