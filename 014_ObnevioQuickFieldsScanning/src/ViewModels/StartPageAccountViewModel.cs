using System;
using System.Security;
using System.Threading.Tasks;
using System.Windows.Input;
using Microsoft.Practices.Prism.Commands;
using Microsoft.Practices.Prism.Mvvm;
using Microsoft.Practices.Prism.PubSubEvents;
using Microsoft.Practices.Prism.Regions;
using Obnevio.QuickFields.Events;
using Obnevio.QuickFields.ExceptionHandling;
using Obnevio.QuickFields.ViewModels;
using Obnevio.QuickFields.Connection.Models.Rest;
using Obnevio.QuickFields.Interfaces;

namespace Obnevio.QuickFields.Scanning.ViewModels
{
    /// <summary>
    /// Start-page account tab: edits and tests the server address, and signs in.
    /// </summary>
    public class StartPageAccountViewModel : BindableBase, INavigationAware
    {
        private readonly IAccountService accountService;
        private readonly IProcessConfigurationService serverService;
        private readonly IOptionsService optionsService;
        private readonly IEventAggregator eventAggregator;
        private string qfServer;

        /// <summary>
        /// Initializes a new instance of the <see cref="StartPageAccountViewModel" /> class.
        /// </summary>
        /// <param name="accountService">The account service.</param>
        /// <param name="serverService">The server service.</param>
        /// <param name="eventAggregator">The event aggregator.</param>
        /// <param name="optionsService">The options service.</param>
        public StartPageAccountViewModel(
            IAccountService accountService,
            IProcessConfigurationService serverService,
            IEventAggregator eventAggregator,
            IOptionsService optionsService)
        {
            this.accountService = accountService;
            this.serverService = serverService;
            this.optionsService = optionsService;
            this.eventAggregator = eventAggregator;

            // Windows sign-in is the default; typed credentials are used only when this is
            // cleared.
            this.IsWindowsAuthentication = true;
            this.QuickFieldsServer = this.optionsService.GetOption<string>("QuickFieldsServer", "ServerAddress");
            this.LoginCommand = new DelegateCommand(OnLogin);
            this.TestConnectionCommand = new DelegateCommand(OnTestConnection);
            this.ApplyQuickFieldsServerCommand = new DelegateCommand(OnApplyQuickFieldsServer);
            this.ResetQuickFieldsServerCommand = new DelegateCommand(OnResetQuickFieldsServer);

            // Starts as an already-completed task so that bindings have a finished state before
            // the first sign-in.
            this.ChangeUserTask = new BindableTask<bool>(Task.FromResult(true));

            // Shows a keyed UI error when no server is configured; applying a working address
            // clears it with the same key.
            if (string.IsNullOrEmpty(this.CurrentQuickFieldsServer))
            {
                new Exception(Resources.Error_ServerNotConfigured).DisplayUIException("Server.NotConfigured");
            }
        }

        /// <summary>
        /// Gets or sets the login command.
        /// </summary>
        /// <value>
        /// The login command.
        /// </value>
        public ICommand LoginCommand { get; set; }

        /// <summary>
        /// Gets or sets the test connection command.
        /// </summary>
        /// <value>
        /// The test connection command.
        /// </value>
        public ICommand TestConnectionCommand { get; set; }

        /// <summary>
        /// Gets ApplyQuickFieldsServerCommand.
        /// </summary>
        public ICommand ApplyQuickFieldsServerCommand { get; private set; }

        /// <summary>
        /// Gets the ResetQuickFieldsServerCommand.
        /// </summary>
        public ICommand ResetQuickFieldsServerCommand { get; private set; }

        /// <summary>
        /// Gets a value indicating whether this instance is logged in.
        /// </summary>
        /// <value>
        ///   <c>true</c> if this instance is logged in; otherwise, <c>false</c>.
        /// </value>
        public bool IsLoggedIn => this.accountService.GetCurrentUser() != null;

        /// <summary>
        /// Gets the name of the current user.
        /// </summary>
        /// <value>
        /// The name of the current user.
        /// </value>
        public string CurrentUserName
        {
            get
            {
                User user = this.accountService.GetCurrentUser();
                if (user != null)
                {
                    return user.Name;
                }

                return string.Empty;
            }
        }

        public string UserName { get; set; }

        public SecureString Password { get; set; }

        public bool IsWindowsAuthentication { get; set; }

        private BindableTask<bool> changeUserTask;
        public BindableTask<bool> ChangeUserTask
        {
            get { return changeUserTask; }
            private set { SetProperty(ref changeUserTask, value); }
        }

        private BindableTask<bool> testConnectionTask;
        public BindableTask<bool> TestConnectionTask
        {
            get { return testConnectionTask; }
            private set { SetProperty(ref testConnectionTask, value); }
        }

        public string TestConnectionResult { get; private set; }

        public string QuickFieldsServer
        {
            get
            {
                return this.qfServer;
            }
            set
            {
                if (this.qfServer != value)
                {
                    this.qfServer = value?.TrimEnd('/');
                    this.OnPropertyChanged(nameof(this.QuickFieldsServer));
                }
            }
        }

        public string CurrentQuickFieldsServer
        {
            get { return this.serverService.Address; }
        }

        /// <summary>
        /// When implemented in a class, determines if this instance is the appropriate instance to handle the specified navigation request.
        /// </summary>
        /// <param name="navigationContext">The navigation context.</param>
        /// <returns>True if this instance can handle the navigation request; otherwise false.</returns>
        /// <remarks>
        /// An implementor should provide the logic that determines whether the current instance should
        /// handle the request, given the passed navigation context.
        /// </remarks>
        public bool IsNavigationTarget(NavigationContext navigationContext)
        {
            return true;
        }

        /// <summary>
        /// When implemented in a class, notifies an instance that it will no longer be displayed by the <see cref="IRegion"/>.
        /// </summary>
        /// <param name="navigationContext">The navigation context.</param>
        public void OnNavigatedFrom(NavigationContext navigationContext)
        {
            if (!string.IsNullOrEmpty(this.TestConnectionResult))
            {
                this.TestConnectionResult = string.Empty;
                this.OnPropertyChanged(nameof(this.TestConnectionResult));
            }
        }

        /// <summary>
        /// When implemented in a class, notifies an instance that it will become displayed by the <see cref="IRegion"/>.
        /// </summary>
        /// <param name="navigationContext">The navigation context.</param>
        public void OnNavigatedTo(NavigationContext navigationContext)
        {
        }

        /// <summary>
        /// The address is saved, shown and broadcast only after a successful test. The continuation
        /// runs on a pool thread, and the broadcast makes the document class list reload from the
        /// new server.
        /// </summary>
        private void OnApplyQuickFieldsServer()
        {
            try
            {
                this.TestConnectionTask = new BindableTask<bool>(this.TestConnection());
                this.TestConnectionTask.Task.ContinueWith((isSuccess) =>
                {
                    // Result does not throw here, because TestConnection catches errors and
                    // returns false.
                    if (isSuccess.Result)
                    {
                        this.SetServerAddress(this.QuickFieldsServer);
                        Obnevio.QuickFields.ExceptionHandling.QuickFieldsExceptionExtensions.ClearUIException("Server.NotConfigured");
                        this.OnPropertyChanged(nameof(this.CurrentQuickFieldsServer));
                        this.eventAggregator.GetEvent<QuickFieldsServerChangedEvent>().Publish(this.qfServer);
                    }
                });
            }
            catch (Exception ex)
            {
                ex.HandleApplicationException();
            }
        }

        /// <summary>
        /// Throws away unsaved edits, restores the active address and tests it again.
        /// </summary>
        private void OnResetQuickFieldsServer()
        {
            this.QuickFieldsServer = this.CurrentQuickFieldsServer;
            this.OnTestConnection();
        }

        private void OnTestConnection()
        {
            this.TestConnectionTask = new BindableTask<bool>(this.TestConnection());
        }

        private void OnLogin()
        {
            this.ChangeUserTask = new BindableTask<bool>(this.LoginUser());
        }

        private void SetServerAddress(string address)
        {
            this.optionsService.SetOption("QuickFieldsServer", "ServerAddress", address);
        }

        /// <summary>
        /// Every path sets TestConnectionResult, so the view always shows success or failure. An
        /// exception counts as failure.
        /// </summary>
        private async Task<bool> TestConnection()
        {
            try
            {
                bool isSuccess = await this.serverService.TestConnection(this.QuickFieldsServer);
                this.TestConnectionResult = isSuccess
                    ? Resources.ConnectionSuccess
                    : Resources.ConnectionFailed;
                this.OnPropertyChanged(nameof(this.TestConnectionResult));
                return isSuccess;
            }
            catch (Exception e)
            {
                e.HandleApplicationException();
            }

            this.TestConnectionResult = Resources.ConnectionFailed;
            this.OnPropertyChanged(nameof(this.TestConnectionResult));

            return false;
        }

        /// <summary>
        /// Logs in the user.
        /// </summary>
        private async Task<bool> LoginUser()
        {
            bool isSuccess = false;
            try
            {
                if (this.IsWindowsAuthentication)
                {
                    // An empty user name with no password requests sign-in with the current
                    // Windows account.
                    isSuccess = await this.accountService.SetCurrentUser(string.Empty, null);
                }
                else
                {
                    isSuccess = await this.accountService.SetCurrentUser(this.UserName, this.Password);
                }

                // Raised even when sign-in fails, so the view reflects whatever user the service
                // now reports.
                this.OnPropertyChanged(nameof(this.IsLoggedIn));
                this.OnPropertyChanged(nameof(this.CurrentUserName));
            }
            catch (Exception ex)
            {
                ex.HandleApplicationException();
            }

            return isSuccess;
        }
    }
}
