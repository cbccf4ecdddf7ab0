/*
 * On OK, copies the password box's SecureString into the login request view model, then lets the
 * base prompt handling continue.
 */
using System.Windows;

namespace Obnevio.QuickFields.Views
{
    public partial class LoginRequestView : PromptView
    {
        public LoginRequestView()
        {
            InitializeComponent();
        }

        protected override void OkButton_Click(object sender, RoutedEventArgs e)
        {
            // The cast yields null for other notification types, which then skip the copy.
            var login = Notification as Obnevio.QuickFields.ViewModels.LoginRequestViewModel;
            if (login != null)
            {
                login.Password = PasswordBox.SecurePassword;
            }
            base.OkButton_Click(sender, e);
        }
    }
}
