/*
 * View model for scanning documents from a folder in a remote repository. Connection settings
 * (server, repository, credentials, tokens, flags) live as scan-engine properties on the
 * workspace. The server list loads in the background at construction, and choosing a server loads
 * its repositories and revalidates. The login dialog fills the credential properties and registers
 * a connection with the connection manager. That marks the page authenticated and enables
 * BrowseFolderCommand, which browses remote folders over that connection.
 */
using Obnevio.QuickFields.Connection;
using Obnevio.QuickFields.Configuration;
using Obnevio.QuickFields.ExceptionHandling;
using Obnevio.QuickFields.Interfaces;
using Obnevio.QuickFields.Utilities;
using Microsoft.Practices.Prism;
using Microsoft.Practices.Prism.Commands;
using Microsoft.Practices.Prism.PubSubEvents;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Forms;
using static Obnevio.QuickFields.Utilities.LoginHelper;

namespace Obnevio.QuickFields.Scanning.ViewModels
{
    public class StartPageFromObnevioViewModel : ScanEngineViewModelBase
    {
        /// <summary>
        /// Provides the server list, the repositories of each server, LFDS detection and connection
        /// tests.
        /// </summary>
        private readonly IDocumentRepositoryService lfServerService;
        /// <summary>
        /// Registers the connection after login; the returned id is kept in connectionId for folder
        /// browsing.
        /// </summary>
        private readonly IBriviZoManager connectionManager;
        private readonly IFolderBrowserService folderBrowserService;

        private bool useWindowsAuthentication;
        public bool UseWindowsAuthentication
        {
            get { return useWindowsAuthentication; }
            // Choosing Windows authentication clears the stored user name and password and sets
            // SAVELOGIN. Turning it off leaves stored credentials as they are.
            set
            {
                if (value)
                {
                    SetWorkspaceScanEngineProperty("SAVELOGIN", true);
                    SetWorkspaceScanEngineProperty("USERNAME", string.Empty);
                    SetWorkspaceScanEngineProperty("PASSWORD", string.Empty);
                }
                SetProperty(ref useWindowsAuthentication, value);
                BrowseFolderCommand.RaiseCanExecuteChanged();
            }
        }

        public bool IncludeSubfolders
        {
            get
            {
                var value = GetWorkspaceScanEngineProperty("INCLUDESUBFOLDERS");
                return value != null && (bool) value;
            }
            set { SetWorkspaceScanEngineProperty("INCLUDESUBFOLDERS", value); }
        }

        public string SearchPath
        {
            // Stored under SEARCHFOLDER, a different key from the local folder page. The setter
            // raises no change notification, so BrowseFolders raises it itself.
            get => GetWorkspaceScanEngineProperty("SEARCHFOLDER") as string ?? string.Empty;
            set { SetWorkspaceScanEngineProperty("SEARCHFOLDER", value); }
        }

        public string Server
        {
            get => GetWorkspaceScanEngineProperty("SERVER") as string ?? string.Empty;

            set
            {
                // The stored value is compared through the getter, where unset reads as empty.
                // Setting the same server again therefore does not reload repositories.
                if (Server != value)
                {
                    SetWorkspaceScanEngineProperty("SERVER", value);
                    // OnChangeSelectedServer is async void and returns at its first await, so
                    // repositories finish loading after this setter has returned.
                    OnChangeSelectedServer(value);

                    BrowseFolderCommand.RaiseCanExecuteChanged();
                }
            }
        }

        private bool SaveLogin
        {
            set { SetWorkspaceScanEngineProperty("SAVELOGIN", value); }
        }

        public string Repository
        {
            get => GetWorkspaceScanEngineProperty("DATABASE") as string ?? string.Empty;

            set
            {
                // There is no equality guard, so every assignment revalidates.
                SetWorkspaceScanEngineProperty("DATABASE", value);
                OnChangeSelectedRepository(value);
                BrowseFolderCommand.RaiseCanExecuteChanged();
            }
        }

        public string UserName
        {
            get => GetWorkspaceScanEngineProperty("USERNAME") as string ?? string.Empty;
            set
            {
                SetWorkspaceScanEngineProperty("USERNAME", value);
                BrowseFolderCommand.RaiseCanExecuteChanged();
            }
        }

        public bool UseSSL
        {
            get
            {
                var value = GetWorkspaceScanEngineProperty("USESSL");
                return value != null && (bool) value;
            }
            set { SetWorkspaceScanEngineProperty("USESSL", value); }
        }

        public bool UseCloud
        {
            get
            {
                var value = GetWorkspaceScanEngineProperty("USECLOUD");
                return value != null && (bool)value;
            }
            set { SetWorkspaceScanEngineProperty("USECLOUD", value); }
        }

        public bool UseLfds
        {
            get
            {
                var value = GetWorkspaceScanEngineProperty("USELFDS");
                return value != null && (bool)value;
            }
            set { SetWorkspaceScanEngineProperty("USELFDS", value); }
        }

        public string SessionKey
        {
            get => GetWorkspaceScanEngineProperty("SESSIONKEY") as string ?? string.Empty;
            set
            {
                SetWorkspaceScanEngineProperty("SESSIONKEY", value);
                BrowseFolderCommand.RaiseCanExecuteChanged();
            }
        }

        /// <summary>
        /// Kept for building the connection string and prefilling the login form. The setter also
        /// stores a plain string copy under PASSWORD.
        /// </summary>
        private System.Security.SecureString securePassword;
        public System.Security.SecureString SecurePassword
        {
            set
            {
                securePassword = value;
                SetWorkspaceScanEngineProperty("PASSWORD", Util.ConvertSecureStringToString(value));
            }
        }

        private string authenticationInfoDescription;
        public string AuthenticationInfoDescription {
            get { return authenticationInfoDescription; }
            set { SetProperty(ref authenticationInfoDescription, value); }
        }

        private IEnumerable<string> servers;
        public IEnumerable<string> Servers
        {
            get { return servers; }
            private set { SetProperty(ref servers, value); }
        }

        private IEnumerable<string> repositories;
        public IEnumerable<string> Repositories
        {
            get { return repositories; }
            private set { SetProperty(ref repositories, value); }
        }

        /// <summary>
        /// These auto-properties raise nothing themselves, so the code that changes them calls
        /// OnPropertyChanged with their names.
        /// </summary>
        public bool LoadingServers { get; private set; }

        public bool LoadingRepositories { get; private set; }

        public string LoginError { get; private set; }

        public bool HasError { get; private set; }

        /// <summary>
        /// True selects the repository login form and the server/repository checks in Validate;
        /// false selects the cloud login form.
        /// </summary>
        private bool useLfRepo;

        public bool UseObnevioRepository
        {
            get
            {
                return useLfRepo;
            }
            set
            {
                SetProperty(ref useLfRepo, value);
            }
        }

        public string ConnectionToken
        {
            get => GetWorkspaceScanEngineProperty("SAMLTOKEN") as string ?? string.Empty;
            set
            {
                SetWorkspaceScanEngineProperty("SAMLTOKEN", value);
                BrowseFolderCommand.RaiseCanExecuteChanged();
            }
        }

        public DelegateCommand BrowseFolderCommand { get; private set; }
        public DelegateCommand ValidateCredentialsCommand { get; private set; }

        #region Constructor

        public StartPageFromObnevioViewModel(StartPageNewViewModel startPageNewViewModel, IEventAggregator eventAggregator,
          IDocumentRepositoryService lfServerService, IConfigurationService configService, IBriviZoManager connectionManager,
          IFolderBrowserService folderBrowserService)
            : base(startPageNewViewModel, configService, eventAggregator)
        {
            this.lfServerService = lfServerService;
            this.connectionManager = connectionManager;
            this.folderBrowserService = folderBrowserService;
            Servers = new List<string>();
            Repositories = new List<string>();
            // Must be created before the UseWindowsAuthentication assignment below, because that
            // setter calls RaiseCanExecuteChanged on it. The command stays disabled until a login
            // succeeds.
            BrowseFolderCommand = new DelegateCommand(BrowseFolders, () => CanBrowse());
            ValidateCommand = new DelegateCommand<object>(Validate);
            ValidateCredentialsCommand = new DelegateCommand(ValidateLogin);

            // This clears any stored user name and password each time the page is constructed.
            UseWindowsAuthentication = true;
            UseObnevioRepository = true;

            LoadingServers = true;
            // Started without awaiting, so Servers is assigned later from a pool thread; failures
            // are handled inside LoadServersAsync.
            Task.Run(() => LoadServersAsync());
            // The page starts out reporting "not authenticated" until ValidateLogin runs.
            HasError = true;
            LoginError = Resources.LfValidationUnauthenticated;
            AuthLabelVisibility = Visibility.Collapsed;
        }
        #endregion

        /// <summary>
        /// When the service reports LFDS support, everything from the first colon on is cut off the
        /// address. For example, "host:443" becomes "host".
        /// </summary>
        public bool IsLfdsSupported(string server, bool useTls, out string address, out string realm)
        {
            if(!lfServerService.SupportsLFDS(server, useTls, out address, out realm))
                return false;

            var split = address.Split(':');
            address = split[0];
            return true;
        }

        /// <summary>
        /// With a null parameter, every required field is checked against its stored value. With an
        /// object array of a field label and its new value (as sent by the change handlers), that
        /// value stands in for the field's stored value, which may not be updated yet, and the
        /// other fields are checked as stored.
        /// </summary>
        public override void Validate(object param = null)
        {
            try
            {
                bool validated = true;
                validated &= ((ApplicationConfiguration)startPageNewViewModel.Workspace).GetProcessingConfigurationItems().Count > 0;

                if (param == null)
                {
                    if (UseObnevioRepository)
                    {
                        validated &= !string.IsNullOrEmpty(Server);
                        validated &= !string.IsNullOrEmpty(Repository);
                        if (!UseWindowsAuthentication)
                        {
                            validated &= !string.IsNullOrEmpty(UserName);
                        }
                    }
                    validated &= !string.IsNullOrEmpty(SearchPath);
                }
                else
                {
                    // The parameter must be an object array of at least two items. Anything else
                    // throws, and the exception is handled in the catch.
                    var args = param as object[];
                    var triggerChange = args[0] as string;
                    var value = args[1] as string;
                    // For example, { Label_Server, "srv1" } with no repository stored passes this
                    // line but fails the repository check below.
                    validated &= !string.IsNullOrEmpty(value);

                    if (UseObnevioRepository)
                    {
                        if (triggerChange != Resources.Label_Server)
                        {
                            // No need to validate if validating this, as this means it will be valid
                            validated &= !string.IsNullOrEmpty(Server);
                        }
                        if (triggerChange != Resources.Label_Repository)
                        {
                            // No need to validate if validating this
                            validated &= !string.IsNullOrEmpty(Repository);
                        }
                    }
                    if (triggerChange != Resources.Label_FolderPath)
                    {
                        // No need to validate if validating this
                        validated &= !string.IsNullOrEmpty(SearchPath);
                    }
                }

                Validated = validated;
                // Validated is assigned before the base call, as in the null-parameter case.
                base.Validate();
            }
            catch (Exception ex)
            {
                ex.HandleApplicationException();
            }
        }

        #region Load Servers and Repositories

        private async Task LoadServersAsync()
        {
            try
            {
                // SetProperty already raises Servers; the explicit call below raises it again. If
                // loading throws, LoadingServers stays true.
                Servers = await lfServerService.GetAllServersAsync();
                OnPropertyChanged("Servers");
                LoadingServers = false;
                OnPropertyChanged("LoadingServers");
            }
            catch (Exception ex)
            {
                ex.HandleApplicationException();
            }
        }
        #endregion

        #region Authentication

        private bool isAuthenticated = false;

        /// <summary>
        /// Depends only on a successful login, not on the server or repository values.
        /// </summary>
        private bool CanBrowse()
        {
            return isAuthenticated;
        }

        private string connectionId;

        private void BrowseFolders()
        {
            try
            {
                // connectionId is null before login, but the command cannot execute until then.
                string val = folderBrowserService.BrowseFolder(connectionId, SearchPath);
                if(!string.IsNullOrEmpty(val))
                {
                    SearchPath = val;
                    OnPropertyChanged("SearchPath");
                }
            }
            catch (Exception ex)
            {
                ex.HandleApplicationException();
            }
        }

        private Visibility authLabelVisibility;
        public Visibility AuthLabelVisibility { 
            get { return authLabelVisibility; } 
            set 
            { 
                authLabelVisibility = value;
                OnPropertyChanged("AuthLabelVisibility");
            }
        }
        /// <summary>
        /// Shows either the cloud or the repository login form. On OK, every credential property is
        /// cleared, then refilled according to which login data the form returned. The page is then
        /// marked authenticated and the connection is registered. On cancel, nothing changes,
        /// including an earlier authenticated state.
        /// </summary>
        private void ShowAuthenticationDialog()
        {
            Capture.Login.LoginForm d;
            // Turning UseObnevioRepository off switches to the cloud login form.
            var useCloudLogin = !UseObnevioRepository;
            var lfdsSupported = false;

            if (useCloudLogin)
            {
                d = new Capture.Login.LoginForm(null, false, null, null, null, null, null, Utilities.LoginHelper.GetCloudDomain(), null, false, false);
            }
            else
            {
                var server = Server;
                var repository = Repository;
                // LFDS info stored for the repository is tried first; the server is asked only
                // when a server name is set.
                var lfdsInfo = Utilities.LoginHelper.GetLfdsInfo(repository);
                string address;
                string realm;
                if (lfdsInfo == null && !string.IsNullOrEmpty(server) && IsLfdsSupported(server, UseSSL, out address, out realm))
                    lfdsInfo = new Utilities.LoginHelper.LfdsInfo(realm, address);

                lfdsSupported = lfdsInfo != null;
                // The user name is prefilled only for a plain repository login.
                // Validate(RepoLoginData) is passed so the form can test entered credentials.
                d = new Capture.Login.LoginForm(null, lfdsSupported, server, repository,
                    UseLfds || UseCloud ? string.Empty : UserName, null, securePassword, null, Validate, false, UseSSL);
            }

            if (d.ShowDialog() == DialogResult.OK)
            {
                // Clearing everything first keeps values from an earlier login from mixing with
                // the new one.
                UseLfds = false;
                UseCloud = false;
                UserName = string.Empty;
                SecurePassword = null;
                ConnectionToken = string.Empty;
                UseWindowsAuthentication = false;
                SessionKey = string.Empty;
                if (useCloudLogin)
                {
                    if (d.AcsLoginData != null)
                    {
                        Repository = d.AcsLoginData.Repository;
                        // Server receives the same value as Repository, and its setter then loads
                        // repositories for that value.
                        Server = d.AcsLoginData.Repository;
                        ConnectionToken = d.AcsLoginData.SamlToken;
                        SessionKey = d.AcsLoginData.SessionKey;
                        UseCloud = true;
                        UserName = d.AcsLoginData.Username;
                        SaveLogin = true;
                    }
                }
                else if (lfdsSupported && d.LfdsLoginData != null)
                {
                    ConnectionToken = d.LfdsLoginData.SamlToken;
                    UserName = d.LfdsLoginData.Username;
                    UseLfds = true;
                    SaveLogin = true;
                }
                else
                {
                    ConnectionToken = string.Empty;
                    UseLfds = false;
                    UseCloud = false;
                    UserName = d.RepoLoginData?.Username;
                    SecurePassword = d.RepoLoginData?.Password;
                    // A repository login with no user name falls back to Windows authentication.
                    UseWindowsAuthentication = !UseLfds && !UseCloud && string.IsNullOrEmpty(UserName);
                }

                // This is the only assignment after initialisation, so once set it stays true. It
                // is set even when the cloud form returns no login data.
                isAuthenticated = true;

                // The connection string is built from the properties just written; the token is
                // empty except for cloud or LFDS logins.
                connectionId = connectionManager.AddConnection(GenerateConnectionString(), string.Empty, ConnectionToken);

                UpdateAuthenticationInfo();
                BrowseFolderCommand.RaiseCanExecuteChanged();
            }
        }

        private System.Security.SecureString GenerateConnectionString()
        {
            return new ConnectionStringParts(Server, Repository, UserName, securePassword,
                "Quick Fields Scanning", UseSSL, false, UseCloud, UseLfds, SessionKey).ToSecureString();

        }

        /// <summary>
        /// Tests the credentials entered in the login form against the current server and
        /// repository. Any exception from TestConnection counts as failure, and the cloud flag
        /// follows !UseObnevioRepository.
        /// </summary>
        internal bool Validate(Capture.Login.RepoLoginData loginData)
        {
            var cstr = new ConnectionStringParts(Server, Repository, loginData.Username, loginData.Password, null, UseSSL, false, !UseObnevioRepository, false, "");
            try
            {
                lfServerService.TestConnection(cstr);
            }
            catch (Exception)
            {
                return false;
            }
            return true;
        }
        #endregion

        private void UpdateAuthenticationInfo()
        {
            AuthLabelVisibility = Visibility.Visible;
            AuthenticationInfoDescription = AuthenticationDisplayText();
        }

        /// <summary>
        /// Precedence is cloud, then LFDS, then a named repository user, then Windows
        /// authentication.
        /// </summary>
        public string AuthenticationDisplayText()
        {
            if (UseCloud) return string.Format(Resources.CloudAuthDisplayName, UserName);
            else if (UseLfds) return string.Format(Resources.LfdsAuthDisplayName, UserName);
            else if (!string.IsNullOrEmpty(UserName)) return string.Format(Resources.LfAuth, UserName);
            else return Resources.WindowsAuthenticationDisplayName;
        }
        private void ValidateLogin()
        {
            try
            {
                ShowAuthenticationDialog();
                // Cancelling the dialog does not throw; after an earlier success, a cancel still
                // reports success.
                LoginError = isAuthenticated ? Resources.LfValidationSuccess : Resources.LfValidationUnauthenticated;
                HasError = !isAuthenticated;
            }
            catch (Exception ex)
            {
                LoginError = ex.Message;
                HasError = true;
            }

            // Both properties are auto-properties, so the changes are raised here on the success
            // and exception paths alike.
            OnPropertyChanged("LoginError");
            OnPropertyChanged("HasError");
        }

        #region Event Handlers
        private void OnChangeSelectedRepository(string repository)
        {
            Validate(new[] { Resources.Label_Repository, repository });
        }

        private async void OnChangeSelectedServer(string server)
        {
            try
            {
                LoadingRepositories = true;
                OnPropertyChanged("LoadingRepositories");

                // Validating with an empty repository value forces Validated to false while the
                // repository list loads.
                Validate(new[] { Resources.Label_Repository, string.Empty });
                var repos = await lfServerService.GetServerRepositories(server);
                // A null result becomes an empty list.
                Repositories = repos ?? new List<string>();
                OnPropertyChanged("Repositories");

                LoadingRepositories = false;
                OnPropertyChanged("LoadingRepositories");

                // The stored repository (DATABASE) is not cleared on a server change, so it is
                // checked as stored. If loading throws, LoadingRepositories stays true.
                Validate(new[] { Resources.Label_Server, server });
            }
            catch (Exception ex)
            {
                ex.HandleApplicationException();
            }
        }

        #endregion
    }

}
