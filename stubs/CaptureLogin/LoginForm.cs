// Stands in for the maker's login dialog (Capture.Login.LoginForm). It asks for a repository user name and password
// (empty: Windows sign-in) and checks them with the caller's validation before it closes with OK. Directory-server
// and cloud sign-in need the maker's sign-in services, which are not here: those results stay empty.
using System;
using System.Security;
using System.Windows.Forms;

namespace Capture.Login
{
    public class LoginForm : Form
    {
        private readonly Func<RepoLoginData, bool> validate;
        private readonly TextBox userName = new TextBox { Dock = DockStyle.Top };
        private readonly TextBox password = new TextBox { Dock = DockStyle.Top, UseSystemPasswordChar = true };

        public LoginForm(string caption, bool lfdsSupported, string server, string repository, string userName, string realm,
            SecureString password, string cloudDomain, Func<RepoLoginData, bool> validate, bool cloudOnly, bool useSsl)
        {
            this.validate = validate;
            Text = caption ?? (repository ?? cloudDomain);
            Width = 320;
            Height = 170;
            this.userName.Text = userName ?? string.Empty;
            var ok = new Button { Text = "OK", Dock = DockStyle.Bottom };
            var cancel = new Button { Text = "Cancel", Dock = DockStyle.Bottom, DialogResult = DialogResult.Cancel };
            ok.Click += OnOk;
            Controls.Add(this.password);
            Controls.Add(new Label { Text = "Password", Dock = DockStyle.Top });
            Controls.Add(this.userName);
            Controls.Add(new Label { Text = "User name", Dock = DockStyle.Top });
            Controls.Add(cancel);
            Controls.Add(ok);
            AcceptButton = ok;
            CancelButton = cancel;
        }

        public RepoLoginData RepoLoginData { get; private set; }

        public LfdsLoginData LfdsLoginData { get; private set; }

        public AcsLoginData AcsLoginData { get; private set; }

        private void OnOk(object sender, EventArgs e)
        {
            var secure = new SecureString();
            foreach (char c in password.Text)
            {
                secure.AppendChar(c);
            }
            var data = new RepoLoginData { Username = userName.Text, Password = secure };
            if (validate != null && !validate(data))
            {
                MessageBox.Show(this, "The user name or password is not valid.", Text);
                return;
            }
            RepoLoginData = data;
            DialogResult = DialogResult.OK;
        }
    }
}
