using System.Security;
using Microsoft.Practices.Prism.Mvvm;
using Obnevio.QuickFields.Connection;
using Obnevio.QuickFields.Interfaces;

namespace Obnevio.QuickFields.ViewModels
{
    /// <summary>
    /// The sign-in to a repository: server, repository, how to authenticate (Windows, a repository
    /// user, the directory server or the cloud) and the connection string made of them.
    /// </summary>
    public class ObnevioLoginViewModel : BindableBase
    {
        private const string ApplicationName = "Quick Fields Scanning";
        private string server;
        private string repository;
        private string userName;
        private bool useSSL;
        private bool useCloud;
        private bool useLfds;
        private bool useWindowsAuthentication;

        public ObnevioLoginViewModel(IDocumentRepositoryService repositoryService, string server, string repository, bool useSSL, bool useCloud, bool useLfds, string connectionToken, string sessionKey, string userName)
        {
            RepositoryService = repositoryService;
            this.server = server;
            this.repository = repository;
            this.useSSL = useSSL;
            this.useCloud = useCloud;
            this.useLfds = useLfds;
            ConnectionToken = connectionToken;
            SessionKey = sessionKey;
            this.userName = userName;
        }

        public IDocumentRepositoryService RepositoryService { get; private set; }

        public string Server
        {
            get { return server; }
            set { SetProperty(ref server, value); }
        }

        public string Repository
        {
            get { return repository; }
            set { SetProperty(ref repository, value); }
        }

        public string UserName
        {
            get { return userName; }
            set { SetProperty(ref userName, value); }
        }

        public SecureString SecurePassword { get; set; }

        public bool UseSSL
        {
            get { return useSSL; }
            set { SetProperty(ref useSSL, value); }
        }

        public bool UseCloud
        {
            get { return useCloud; }
            set { SetProperty(ref useCloud, value); }
        }

        /// <summary>
        /// A repository on a server (not the cloud).
        /// </summary>
        public bool UseObnevioRepository
        {
            get { return !UseCloud; }
            set { UseCloud = !value; }
        }

        /// <summary>
        /// Sign-in through the directory server.
        /// </summary>
        public bool UseLfds
        {
            get { return useLfds; }
            set { SetProperty(ref useLfds, value); }
        }

        public bool UseWindowsAuthentication
        {
            get { return useWindowsAuthentication; }
            set { SetProperty(ref useWindowsAuthentication, value); }
        }

        /// <summary>
        /// The token of a directory server or cloud sign-in.
        /// </summary>
        public string ConnectionToken { get; set; }

        public string SessionKey { get; set; }

        /// <summary>
        /// The connection string of the sign-in; null until a server and a repository are chosen.
        /// Windows authentication signs in without a user.
        /// </summary>
        public SecureString ConnectionString
        {
            get
            {
                if (string.IsNullOrEmpty(Server) || string.IsNullOrEmpty(Repository))
                {
                    return null;
                }
                bool named = !UseWindowsAuthentication;
                return new ConnectionStringParts(Server, Repository, named ? UserName : null, named ? SecurePassword : null,
                    ApplicationName, UseSSL, false, UseCloud, UseLfds, SessionKey ?? string.Empty).ToSecureString();
            }
        }

        /// <summary>
        /// How the sign-in authenticates, as shown to the user.
        /// </summary>
        public string AuthenticationDisplayText()
        {
            if (UseCloud)
            {
                return "Cloud";
            }
            if (UseWindowsAuthentication || string.IsNullOrEmpty(UserName))
            {
                return "Windows authentication";
            }
            return UseLfds ? UserName + " (directory server)" : UserName;
        }
    }
}
