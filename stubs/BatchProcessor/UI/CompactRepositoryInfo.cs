// Stands in for the batch-processing designer's controls: CompactRepositoryInfo, the server, repository, user and
// password boxes of a connection profile with a Validate button that connects to check them.
using System;
using System.Windows.Forms;
using Obnevio.BatchProcessor.ComponentModel;

namespace Obnevio.BatchProcessor.UI
{
    public class CompactRepositoryInfo : UserControl
    {
        private readonly TextBox server = new TextBox { Name = "uxServer" };
        private readonly TextBox repository = new TextBox { Name = "uxRepository" };
        private readonly TextBox user = new TextBox { Name = "uxUser" };
        private readonly TextBox password = new TextBox { Name = "uxPassword", UseSystemPasswordChar = true };
        private readonly CheckBox useSsl = new CheckBox { Name = "uxUseSsl", Text = "SSL" };
        private readonly Button validate = new Button { Name = "uxValidate", Text = "Validate" };
        private bool hasBeenValidated;

        public CompactRepositoryInfo()
        {
            TableLayoutPanel layout = new TableLayoutPanel { Dock = DockStyle.Fill, ColumnCount = 2 };
            AddRow(layout, "Server:", server);
            AddRow(layout, "Repository:", repository);
            AddRow(layout, "User:", user);
            AddRow(layout, "Password:", password);
            layout.Controls.Add(useSsl);
            layout.Controls.Add(validate);
            Controls.Add(layout);
            foreach (Control box in new Control[] { server, repository, user, password, useSsl })
            {
                box.TextChanged += (s, e) => HasBeenValidated = false;
            }
            validate.Click += (s, e) => Validate();
        }

        public event EventHandler HasBeenValidatedChanged;

        public event CancelEventHandler<Type> RequestValidationProfileType;

        public string ApplicationName { get; set; }

        public bool ReadOnly { get; set; }

        public bool IsValid { get; private set; }

        public string ValidationError { get; private set; }

        public bool HasBeenValidated
        {
            get { return hasBeenValidated; }
            private set
            {
                if (hasBeenValidated != value)
                {
                    hasBeenValidated = value;
                    HasBeenValidatedChanged?.Invoke(this, EventArgs.Empty);
                }
            }
        }

        public void LoadFromProfile(ConnectionProfile profile, bool validate)
        {
            server.Text = profile.Server;
            repository.Text = profile.Repository;
            user.Text = profile.User;
            password.Text = profile.Password == null ? string.Empty : profile.Password.Decrypt();
            useSsl.Checked = profile.UseSSL;
            HasBeenValidated = false;
            if (validate)
            {
                Validate();
            }
        }

        public void SetConnectionProfile(ConnectionProfile profile)
        {
            profile.Server = server.Text;
            profile.Repository = repository.Text;
            profile.User = user.Text;
            profile.Password = new SecureString(password.Text);
            profile.UseSSL = useSsl.Checked;
        }

        public void SelectFirst()
        {
            server.Select();
        }

        /// <summary>
        /// Connects with the values shown; the result is in IsValid.
        /// </summary>
        public new void Validate()
        {
            CancelEventArgs<Type> typeRequest = new CancelEventArgs<Type>(typeof(ConnectionProfile));
            RequestValidationProfileType?.Invoke(this, typeRequest);
            ConnectionProfile profile = (ConnectionProfile)Activator.CreateInstance(typeRequest.Value);
            SetConnectionProfile(profile);
            try
            {
                object connection = new ConnectionFactory().CreateDirectConnection(new ConnectionInfo(profile));
                (connection as IDisposable)?.Dispose();
                IsValid = true;
                ValidationError = null;
            }
            catch (Exception ex)
            {
                IsValid = false;
                ValidationError = ex.Message;
            }
            hasBeenValidated = false;
            HasBeenValidated = true;
        }

        private static void AddRow(TableLayoutPanel layout, string label, Control box)
        {
            layout.Controls.Add(new Label { Text = label, AutoSize = true });
            box.Dock = DockStyle.Fill;
            layout.Controls.Add(box);
        }
    }
}
