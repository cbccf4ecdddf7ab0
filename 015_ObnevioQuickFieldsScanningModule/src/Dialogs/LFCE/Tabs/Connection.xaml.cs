using System;
using System.Windows;
using System.Windows.Controls;

namespace Obnevio.QuickFields.ScanningModule.Dialogs.LFCE.Tabs
{
    /// <summary>
    /// Interaction logic for Connection.xaml
    /// </summary>
    public partial class Connection : System.Windows.Controls.UserControl
    {
        public Connection()
        {
            InitializeComponent();

            // ensure word wrap works properly
            ErrorMessage.MaxWidth = 400;
            // A NaN height means auto-size, so the text block grows in height as the 400 pixel
            // width wraps long errors onto more lines.
            ErrorMessage.Height = Double.NaN;
            ErrorMessage.TextWrapping = TextWrapping.WrapWithOverflow;
        }

        private void PasswordBox_PasswordChanged(object sender, RoutedEventArgs e)
        {
            // A PasswordBox can't be bound: what is typed becomes the sign-in's password, which Apply
            // connects with. Left untouched, the sign-in keeps the password the settings stored.
            if (DataContext is ViewModels.ConnectionViewModel connection)
            {
                connection.LoginViewModel.SecurePassword = PasswordBox.SecurePassword;
            }
        }
    }
}
