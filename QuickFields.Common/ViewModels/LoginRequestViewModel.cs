using System.Security;
using Microsoft.Practices.Prism.Interactivity.InteractionRequest;
using Microsoft.Practices.Prism.Mvvm;
using Obnevio.QuickFields.Connection;

namespace Obnevio.QuickFields.ViewModels
{
    /// <summary>
    /// Asks for the user name and password of a repository (server, repository, SSL as the
    /// connection names them). Once confirmed, ConnectionString holds the connection with those
    /// credentials; the password is never turned into a plain string.
    /// </summary>
    public class LoginRequestViewModel : BindableBase, IConfirmation
    {
        private string title;
        private object content;
        private bool confirmed;
        private string userName;

        public LoginRequestViewModel(string server, string repository, bool useSsl)
        {
            Server = server;
            Repository = repository;
            UseSsl = useSsl;
        }

        public string Server { get; private set; }

        public string Repository { get; private set; }

        public bool UseSsl { get; private set; }

        public string Title
        {
            get { return title; }
            set { SetProperty(ref title, value); }
        }

        public object Content
        {
            get { return content; }
            set { SetProperty(ref content, value); }
        }

        public string UserName
        {
            get { return userName; }
            set { SetProperty(ref userName, value); }
        }

        /// <summary>Set by the view from its password box.</summary>
        public SecureString Password { get; set; }

        public bool Confirmed
        {
            get { return confirmed; }
            set { SetProperty(ref confirmed, value); }
        }

        public SecureString ConnectionString =>
            new ConnectionStringParts(Server, Repository, UserName, Password ?? new SecureString(), useSSL: UseSsl).ToSecureString();
    }
}
