using Microsoft.Practices.Prism.Commands;
using Microsoft.Practices.Prism.PubSubEvents;
using Obnevio.QuickFields.Services;
using System;
using System.Linq;

namespace Obnevio.QuickFields.ScanningModule.Dialogs.LFCE.ViewModels
{
  /// <summary>
  /// Connection tab of the settings dialog. Holds the server, repository and authentication last
  /// confirmed by a successful connect; these, not the live login fields, are written back to the
  /// settings.
  /// </summary>
  public class ConnectionViewModel : TabItemViewModelBase
  {
    #region Constructor

    /// <summary>
    /// Initializes a new instance of the ConnectionViewModel class.
    /// </summary>
    /// <param name="settings">An Object containing current values for the LFDC Settings dialog.</param>
    public ConnectionViewModel(Notifications.ShowLFCESettingsNotification settings) : base(Resources.LFCE_NavConnection,Resources.LFCE_Connection_Desc, settings)
    {
      // The login view model is seeded from the stored settings, so an existing configuration
      // shows up prefilled when the dialog opens.
      LoginViewModel = new Obnevio.QuickFields.ViewModels.ObnevioLoginViewModel(DocumentRepositoryService, Settings.Server, Settings.Repository, Settings.UseSSL, Settings.UseCloud, Settings.UseLFDS, Settings.SamlToken, Settings.SessionKey, Settings.UserName);
      // The dialog opens in change mode and not logged in. Only a successful apply clears change
      // mode and sets IsLoggedIn.
      IsChangingRepository = true;
      IsLoggedIn = false;

      // Commands
      ChangeRepositoryCommand = new DelegateCommand(OnChangeRepository);
      ApplyServerChangeCommand = new DelegateCommand(OnApplyServerChange);
      CancelServerChangeCommand = new DelegateCommand(OnCancelServerChange);

      // Get current server and repository from settings
      ConfiguredServer = Settings.Server;
      ConfiguredRepository = Settings.Repository;
      ConfiguredAuthentication = LoginViewModel.AuthenticationDisplayText();

      // A repository login is used whenever cloud is not selected.
      LoginViewModel.UseObnevioRepository = !Settings.UseCloud;
      LoginViewModel.UserName = Settings.UserName;
      // Windows authentication is assumed only when neither cloud nor LFDS is in use and no user
      // name was stored. A stored user name means a named login.
      LoginViewModel.UseWindowsAuthentication = !LoginViewModel.UseCloud && !LoginViewModel.UseLfds && string.IsNullOrEmpty(Settings.UserName);
      // Leave the login view model's password untouched when none is stored, rather than
      // overwriting it with null.
      if (Settings.Password != null)
      {
        LoginViewModel.SecurePassword = Settings.Password;
      }

      // The Configured* properties are auto-properties that raise no change notification, so
      // bindings must be told here and after every apply.
      OnPropertyChanged(nameof(ConfiguredServer));
      OnPropertyChanged(nameof(ConfiguredRepository));
      OnPropertyChanged(nameof(ConfiguredAuthentication));
    }

    #endregion

    #region Public Methods

    /// <summary>
    /// Connects to the server and repository currently entered in the login view model.
    /// </summary>
    public void ConnectServer()
    {
      // Runs the same path as the Apply command, including its failure handling, so a caller gets
      // IsConnectionFailed and ErrorMessage set instead of an exception.
      OnApplyServerChange();
    }

    #endregion
    
    #region Members
    //Change Server Variables
    private bool isChangingRepository;
    #endregion

    #region Properties

    /// <summary>
    ///   Gets or sets the Obnevio Login ViewModel.
    /// </summary>
    public Obnevio.QuickFields.ViewModels.ObnevioLoginViewModel LoginViewModel { get; private set; }

    /// <summary>
    /// Gets or sets the ChangeRepositoryCommand property. This 
    /// property represents the command to change the repository.
    /// </summary>
    public System.Windows.Input.ICommand ChangeRepositoryCommand { get; set; }

    /// <summary>
    /// Gets or sets the ApplyServerChangeCommand property. This 
    /// property represents the command to apply repository change
    /// request.
    /// </summary>
    public System.Windows.Input.ICommand ApplyServerChangeCommand { get; set; }

    /// <summary>
    /// Gets or sets the CancelServerChangeCommand property. This 
    /// property represents the command to cancel repository change
    /// request.
    /// </summary>
    public System.Windows.Input.ICommand CancelServerChangeCommand { get; set; }

    /// <summary>
    /// Gets or sets the isChangingRepository property. This 
    /// property represents whether the user has clicked the Change link to initiate a server change.
    /// </summary>
    public bool IsChangingRepository
    {
      get { return isChangingRepository; }
      set
      {
        if (value != this.isChangingRepository)
        {
          this.isChangingRepository = value;
          this.OnPropertyChanged(nameof(IsChangingRepository));
        }
      }
    }

    /// <summary>
    /// Gets or sets the ConfiguredServer property. This 
    /// property represents the current server used for the 
    /// connection.
    /// </summary>
    public string ConfiguredServer { get; private set; }

    /// <summary>
    /// Gets or sets the ConfiguredRepository property. This 
    /// property represents the current repository used for the 
    /// connection.
    /// </summary>
    public string ConfiguredRepository { get; private set; }

    /// <summary>
    /// Gets or sets the ConfiguredAuthentication property. This 
    /// property represents the current authentication setting for 
    /// creating the connection.
    /// </summary>
    public string ConfiguredAuthentication { get; private set; }

    /// <summary>
    /// Gets or sets the IsLoggedIn property. This 
    /// property represents whether the user has successfully logged in.
    /// </summary>
    public bool IsLoggedIn { get; set; }

    /// <summary>
    /// Gets or sets the IsConnectionFailed property. This 
    /// property represents whether the user has failed to make a connection.
    /// </summary>
    public bool IsConnectionFailed { get; set; }

    /// <summary>
    /// Gets or sets the Error Messsage property. This 
    /// property represents the error message.
    /// </summary>
    public string ErrorMessage { get; set; }

    #endregion

    #region TabItemViewModelBase Implementation

    /// <summary>
    /// Persists the last confirmed server and repository, plus the login view model's current flags
    /// and tokens.
    /// </summary>
    internal override void ApplySettings()
    {
      Settings.Server = ConfiguredServer;
      Settings.Repository = ConfiguredRepository;
      Settings.UseSSL = LoginViewModel.UseSSL;
      Settings.UseLFDS = LoginViewModel.UseLfds;
      Settings.UseCloud = LoginViewModel.UseCloud;
      Settings.SamlToken = LoginViewModel.ConnectionToken;
      Settings.SessionKey = LoginViewModel.SessionKey;

      // Windows authentication clears the stored credentials so no stale user name or password is
      // persisted with it.
      if (LoginViewModel.UseWindowsAuthentication)
      {
        Settings.UserName = null;
        Settings.Password = null;
      }
      else
      {
        Settings.UserName = LoginViewModel.UserName;
        Settings.Password = LoginViewModel.SecurePassword;
      }
    }

    #endregion

    #region Command Implementation

    //Repository Change Methods

    /// <summary>
    /// Sets isChangingRepository flag to true.
    /// </summary>
    /// <remarks>Setting this flag triggers certain elements in the
    /// UI to be made visible.</remarks>
    private void OnChangeRepository()
    {
      IsChangingRepository = true;
    }

    /// <summary>
    /// Sets isChangGingRepository flag to false.
    /// </summary>
    private void OnCancelServerChange()
    {
      IsChangingRepository = false;
    }

    /// <summary>
    /// Determines whether both the server and the repository are set.
    /// </summary>
    private bool CanApplyChanges()
    {
      // Empty or whitespace-only server or repository blocks an apply.
      if (string.IsNullOrWhiteSpace(ConfiguredServer) || string.IsNullOrWhiteSpace(ConfiguredRepository))
      {
        return false;
      }

      return true;
    }

    /// <summary>
    /// Applies changes made to the server and repository from the "Change Server" 
    /// dialog box.  Determines the authentication type for making the server connection.
    /// Closes the "Change Server" dialog box.
    /// </summary>
    private void OnApplyServerChange()
    {
      // Declared outside the try so the catch can remove a connection that was added but then
      // failed validation.
      string connectionId = null;
      try
      {
        var connectionString = LoginViewModel.ConnectionString;
        // A null connection string returns without any state change or error flag;
        // IsConnectionFailed keeps its previous value.
        if (connectionString == null)
        {
          return;
        }

        // Configured values are only updated after AddConnection and ValidateConnection both
        // succeed, so a failed attempt leaves the last good configuration displayed.
        connectionId = Integration.ConnectionManager.AddConnection(connectionString, string.Empty, LoginViewModel.ConnectionToken);

        // Sanity test to ensure the connectionId is valid.
        Integration.ConnectionManager.ValidateConnection(connectionId);

        //Close change server dialog
        IsChangingRepository = false;
        IsConnectionFailed = false;

        // This stuff apply only to first-time change server event
        if (IsLoggedIn == false)
        {
          // IsLoggedIn only goes from false to true here; nothing in this class sets it back to
          // false after a successful connect.
          IsLoggedIn = true;
          OnPropertyChanged(nameof(IsLoggedIn));
        }
        ConfiguredServer = LoginViewModel.Server;
        ConfiguredRepository = LoginViewModel.Repository;
        ConfiguredAuthentication = LoginViewModel.AuthenticationDisplayText();

        //Update display
        OnPropertyChanged(nameof(IsChangingRepository));
        OnPropertyChanged(nameof(ConfiguredServer));
        OnPropertyChanged(nameof(ConfiguredRepository));
        OnPropertyChanged(nameof(ConfiguredAuthentication));

        ApplyServerChangeCommand.CanExecute(null);

        //Publish the new connection
        EventAggregator.GetEvent<SetConnectionEvent>().Publish(connectionId);
      }
      catch (Exception ex)
      {
        // Removes the half-created connection so a failed attempt does not leave a registered
        // connection behind.
        if (connectionId != null)
        {
          Integration.ConnectionManager.DeleteConnection(connectionId);
        }

        IsConnectionFailed = true;
        ErrorMessage = ex.Message;
        OnPropertyChanged(nameof(ErrorMessage));
      }

      // Raised on both success and failure, because both paths change IsConnectionFailed.
      OnPropertyChanged(nameof(IsConnectionFailed));
    }
    #endregion
  }
}
