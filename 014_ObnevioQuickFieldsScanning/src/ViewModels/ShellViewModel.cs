/*
 * Acts as the shell view model of the scanning application. The constructor resolves its services
 * from the Unity container, builds the ribbon and pane commands, registers keyboard gestures,
 * subscribes to aggregator events, loads options and the default layout, and runs the license
 * check last. Processing and storing events share one counter that drives IsBusy. Navigation of
 * the center region and the check state of the global pane toggles raise change notifications for
 * the derived pane properties. Opening another workspace goes through ConfirmNavigationRequest and
 * OpenNewConfiguration. Exiting goes through ExitApplication, which may prompt, then saves the
 * configuration, options and layout before shutting down.
 */
using Obnevio.QuickFields.Commands;
using Obnevio.QuickFields.Configuration;
using Obnevio.QuickFields.Connection;
using Obnevio.QuickFields.DocumentModule.ViewModels;
using Obnevio.QuickFields.DocumentModule.Views;
using Obnevio.QuickFields.Enums;
using Obnevio.QuickFields.Events;
using Obnevio.QuickFields.ExceptionHandling;
using Obnevio.QuickFields.Interfaces;
using Obnevio.QuickFields.Models;
using Obnevio.QuickFields.Notifications;
using Obnevio.QuickFields.Scanning.Notifications;
using Obnevio.QuickFields.Scanning.Properties;
using Obnevio.QuickFields.Utilities;
using Obnevio.QuickFields.ViewModels;
using Microsoft.Practices.Prism.Commands;
using Microsoft.Practices.Prism.Interactivity.InteractionRequest;
using Microsoft.Practices.Prism.Mvvm;
using Microsoft.Practices.Prism.PubSubEvents;
using Microsoft.Practices.Prism.Regions;
using Unity;
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.Serialization;
using System.Text;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Input;
using System.Xml;

namespace Obnevio.QuickFields.Scanning.ViewModels
{
    /// <summary>
    /// Prism waits for the continuation callback passed to ConfirmNavigationRequest before it
    /// completes the navigation. IEventAggregatorProvider exposes the aggregator this view model
    /// uses through the EventAggregator property.
    /// </summary>
    public class ShellViewModel : BindableBase, IConfirmNavigationRequest, INavigationAware, IEventAggregatorProvider
    {
        private readonly IRegionManager regionManager;
        private readonly IApplicationManagementService appManager;
        private readonly IAccountService accountService;
        private readonly IWorkspaceService workspaceService;
        private readonly IBatchService batchManager;
        private readonly IOptionsService optionsService;
        private readonly ILayoutService layoutService;
        private readonly IEventAggregator eventAggregator;
        private readonly ILicenseService licenseService;
        private readonly IUnityContainer container;

        /// <summary>
        /// Left null until the DocumentService property can resolve it, because the container may
        /// not have a registration for it when this view model is built.
        /// </summary>
        private ILocalDocumentService documentService;
        /// <summary>
        /// Initial pane state: the document list and metadata panes start visible and the message
        /// log starts hidden.
        /// </summary>
        private bool isShowingDocumentList = true;
        private bool isRibbonMinimized;
        private bool isShowingMetadata = true;
        private bool isShowingMessageLog;
        private int ribbonTabIndex;
        private string title = "Quick Fields Scanning";
        /// <summary>
        /// Counts processing and storing operations that have started and not yet completed. IsBusy
        /// is true while this is above zero.
        /// </summary>
        private int isBusyCount;
        private bool isMaximized;
        /// <summary>
        /// Holds the region whose Navigated event is currently subscribed. It is only changed
        /// through the CenterRegion setter, so that subscription moves with it.
        /// </summary>
        private IRegion centerRegion;

        public ShellViewModel(IUnityContainer container)
        {
            this.container = container;
            // All services except the local document service are resolved eagerly, so each of them
            // must already be registered when the shell is created.
            regionManager = container.Resolve<IRegionManager>();
            appManager = container.Resolve<IApplicationManagementService>();
            accountService = container.Resolve<IAccountService>();
            workspaceService = container.Resolve<IWorkspaceService>();
            batchManager = container.Resolve<IBatchService>();
            optionsService = container.Resolve<IOptionsService>();
            layoutService = container.Resolve<ILayoutService>();
            licenseService = container.Resolve<ILicenseService>();
            eventAggregator = container.Resolve<IEventAggregator>();

            // Commands whose handlers live in this class. The interaction requests next to them
            // are what the view listens to in order to open the matching dialogs.
            ShowStartPageCommand = new DelegateCommand(GotoStartPage);
            MinimizeRibbonCommand = new DelegateCommand(() => IsRibbonMinimized = !IsRibbonMinimized);
            SaveWorkspaceCommand = new DelegateCommand(SaveWorkspace);
            SaveWorkspaceRequest = new InteractionRequest<SaveWorkspaceNotification>();
            ShowOptionsCommand = new DelegateCommand(ShowOptions);
            ShowOptionsRequest = new InteractionRequest<ShowOptionsNotification>();
            ShowHelpCommand = new DelegateCommand<string>(ShowHelp);
            ShowGesturesListCommand = new DelegateCommand(ShowGesturesList);


            // The "Ribbon" context is registered before any command that names it. Ctrl+F1 and a
            // plain F1 are separate gestures, so ribbon minimizing and help do not collide.
            GestureService.Instance.RegisterContext("Ribbon", Resources.Category_Ribbon);
            GestureService.Instance.RegisterCommand("MinimizeRibbon", "Ribbon", Resources.Ribbon_ShowHide, Key.F1, ModifierKeys.Control);
            GestureService.Instance.RegisterCommand("SaveWorkspace", "Ribbon", Resources.Tooltip_SaveWorkspace, Key.S, ModifierKeys.Control);
            GestureService.Instance.RegisterCommand("ShowOptions", "Ribbon", Resources.Tooltip_Options, Key.F10, ModifierKeys.Control);
            GestureService.Instance.RegisterCommand("ShowHelp", "Ribbon", Resources.Tooltip_Help, Key.F1, ModifierKeys.None);


            // The second delegate reports the current ShowDocumentListPane value, so the command
            // can expose the pane's state as well as toggle it.
            ToggleDocumentListPaneCommand = new DelegateCommandEx(() => ShowDocumentListPane = !ShowDocumentListPane, () => ShowDocumentListPane);
            ToggleMetadataPaneCommand = new DelegateCommand(() => ShowMetadataPane = !ShowMetadataPane);
            ToggleMessageLogPaneCommand = new DelegateCommand(() => ShowMessageLogPane = !ShowMessageLogPane);
            // Shortcuts F3 to F9 toggle the individual panes. Only the document list, metadata and
            // message log toggles are implemented here; the others are global commands assigned
            // below.
            GestureService.Instance.RegisterCommand("ToggleDocumentListPane", "Ribbon", Resources.Button_DocumentListPane, Key.F3, ModifierKeys.None);
            GestureService.Instance.RegisterCommand("ToggleMetadataPane", "Ribbon", Resources.Button_MetadataPane, Key.F4, ModifierKeys.None);
            GestureService.Instance.RegisterCommand("ToggleMessageLogPane", "Ribbon", Resources.Button_MessageLogPane, Key.F5, ModifierKeys.None);
            GestureService.Instance.RegisterCommand("ToggleImagePane", "Ribbon", Resources.Button_ImagePane, Key.F6, ModifierKeys.None);
            GestureService.Instance.RegisterCommand("ToggleTextPane", "Ribbon", Resources.Button_TextPane, Key.F7, ModifierKeys.None);
            GestureService.Instance.RegisterCommand("ToggleDocumentThumbnailsPane", "Ribbon", Resources.Button_ThumbnailsPane, Key.F8, ModifierKeys.None);
            GestureService.Instance.RegisterCommand("ToggleCompactLayout", "DocumentList", Resources.Button_UseCompactLayout, Key.F9, ModifierKeys.None);

            GestureService.Instance.RegisterContext("Navigation", Resources.Category_Navigation);
            // Scanning and document navigation shortcuts. Ctrl+Shift+S is distinct from the Ctrl+S
            // used for saving the workspace, and adding Shift to the Alt+arrow keys jumps between
            // documents with errors instead of plain documents.
            GestureService.Instance.RegisterCommand("ShowScanSettings", "Ribbon", Resources.Button_ScanSettings, Key.F10, ModifierKeys.Shift);
            GestureService.Instance.RegisterCommand("StartStopScanning", "Ribbon", Resources.Button_StartScanning, Key.S, ModifierKeys.Control | ModifierKeys.Shift);
            GestureService.Instance.RegisterCommand("GoToNextDocument", "Ribbon", Resources.Tooltip_NextDocument, Key.Right, ModifierKeys.Alt);
            GestureService.Instance.RegisterCommand("GoToPreviousDocument", "Ribbon", Resources.Tooltip_PreviousDocument, Key.Left, ModifierKeys.Alt);
            GestureService.Instance.RegisterCommand("GoToNextDocumentWithError", "Ribbon", Resources.Tooltip_NextDocumentWithError, Key.Right, ModifierKeys.Alt | ModifierKeys.Shift);
            GestureService.Instance.RegisterCommand("GoToPreviousDocumentWithError", "Ribbon", Resources.Tooltip_PreviousDocumentWithError, Key.Left, ModifierKeys.Alt | ModifierKeys.Shift);

            // These shared global commands are only exposed here for binding. Their state is
            // observed through IsCheckedChanged so the derived Show*Pane properties can be
            // refreshed.
            ToggleImagePaneCommand = GlobalCommands.ToggleDocumentImagePane;
            ToggleTextPaneCommand = GlobalCommands.ToggleDocumentTextPane;
            ToggleDocumentThumbnailsPaneCommand = GlobalCommands.ToggleDocumentThumbnailsPane;
            ToggleCompactLayoutCommand = GlobalCommands.ToggleCompactLayout;
            MarkAsReviewedCommand = GlobalCommands.MarkDocumentAsReviewed;
            StoreAllDocumentsCommand = GlobalCommands.StoreAllDocuments;
            DeleteAllDocumentsCommand = GlobalCommands.DeleteAllDocuments;
            // The pane is made visible before the callback runs, so the callback can rely on the
            // pane being shown. Callers must pass a non-null Action, since it is invoked directly.
            ViewMetadataPaneCommand = new DelegateCommand<Action>((Action callback) => { ShowMetadataPane = true; callback.Invoke(); });
            ViewDocumentListPaneCommand = new DelegateCommand<Action>((Action callback) => { ShowDocumentListPane = true; callback.Invoke(); });

            // ShowImagePane, ShowTextPane and ShowDocumentThumbnailsPane have no backing fields.
            // These handlers are what tell bindings to re-read them when a toggle changes.
            ToggleImagePaneCommand.IsCheckedChanged += ToggleImagePaneCommand_IsCheckedChanged;
            ToggleTextPaneCommand.IsCheckedChanged += ToggleTextPaneCommand_IsCheckedChanged;
            ToggleDocumentThumbnailsPaneCommand.IsCheckedChanged += ToggleDocumentThumbnailsPaneCommand_IsCheckedChanged;
            ShowStopScanningRequest = new InteractionRequest<ConfirmationPromptViewModel>();
            ShowConfirmationPromptRequest = new InteractionRequest<ConfirmationPromptViewModel>();
            ShowGesturesRequest = new InteractionRequest<GesturesListViewModel>();

            // The center region may not exist yet at construction time. Watching the region
            // collection lets CenterRegion be attached whenever a region named "CenterRegion"
            // appears or disappears.
            regionManager.Regions.CollectionChanged += Regions_CollectionChanged;

            // These subscriptions use Prism's default publisher-thread option, so the busy counter
            // is changed on whichever thread publishes the event.
            eventAggregator.GetEvent<ProcessingStartedEvent>().Subscribe(ProcessingStarted);
            eventAggregator.GetEvent<ProcessingCompletedEvent>().Subscribe(ProcessingCompleted);
            eventAggregator.GetEvent<StoringStartedEvent>().Subscribe(StoringStarted);
            eventAggregator.GetEvent<StoringCompletedEvent>().Subscribe(StoringCompleted);
            // Workspace open and close are handled on the UI thread because they change Title and
            // the notification collection, which the view binds to.
            eventAggregator.GetEvent<OpenApplicationConfigurationEvent>().Subscribe(HandleOpenWorkspaceEvent, ThreadOption.UIThread);
            eventAggregator.GetEvent<CloseApplicationConfigurationEvent>().Subscribe(HandleCloseWorkspaceEvent, ThreadOption.UIThread);
            // The collection is created before the ShowMessageEvent subscription and before
            // LicenseCheck, both of which add to it.
            ApplicationMessages = new ToastNotificationCollection();
            eventAggregator.GetEvent<ShowMessageEvent>().Subscribe(HandleShowMessageEvent, ThreadOption.UIThread);

            // This static event can be raised from any thread. HandleRequestUIForException
            // marshals the work onto the dispatcher.
            QuickFieldsExceptionExtensions.RequestUIForException += HandleRequestUIForException;


            // Options must be loaded before the prompts and startup settings are read later by
            // ConfirmNavigationRequest, ExitApplication and SaveWorkspace.
            optionsService.LoadOptions();
            layoutService.DefaultLayout = CreateDefaultLayout();
            // Reset copies the default layout into the current layout object, then reloads it so
            // the view applies the restored sizes and visibility.
            ResetLayoutCommand = new DelegateCommand(() =>
            {
                layoutService.DefaultLayout.CopyTo(layoutService.CurrentLayout);
                layoutService.LoadLayout(layoutService.CurrentLayout);
            });

            GestureService.Instance.RegisterCommand("ResetLayout", "Ribbon", Resources.Button_ResetLayout, Key.F11, ModifierKeys.Control);


            // Registering with the composite global commands makes their execution also run these
            // local commands.
            GlobalCommands.ToggleDocumentListPane.RegisterCommand(ToggleDocumentListPaneCommand);
            GlobalCommands.ShowHelp.RegisterCommand(ShowHelpCommand);
            GlobalCommands.ResetLayout.RegisterCommand(ResetLayoutCommand);
            // Runs last because it writes to ApplicationMessages and may end the process when too
            // many instances are running.
            LicenseCheck();
        }

        public DelegateCommand ShowStartPageCommand { get; private set; }
        public DelegateCommand MinimizeRibbonCommand { get; private set; }
        public DelegateCommand SaveWorkspaceCommand { get; private set; }
        public DelegateCommand ShowOptionsCommand { get; private set; }
        public DelegateCommand<string> ShowHelpCommand { get; private set; }
        public DelegateCommand ShowGesturesListCommand { get; private set; }
        public DelegateCommandEx ToggleDocumentListPaneCommand { get; private set; }
        public DelegateCommand ToggleMetadataPaneCommand { get; private set; }
        public DelegateCommand ToggleMessageLogPaneCommand { get; private set; }
        public IToggleCommand ToggleImagePaneCommand { get; private set; }
        public IToggleCommand ToggleTextPaneCommand { get; private set; }
        public IToggleCommand ToggleDocumentThumbnailsPaneCommand { get; private set; }
        public IToggleCommand ToggleCompactLayoutCommand { get; private set; }
        public ICommand MarkAsReviewedCommand { get; private set; }
        public ICommand StoreAllDocumentsCommand { get; private set; }
        public ICommand DeleteAllDocumentsCommand { get; private set; }
        public DelegateCommand<Action> ViewMetadataPaneCommand { get; private set; }
        public DelegateCommand<Action> ViewDocumentListPaneCommand { get; private set; }
        public DelegateCommand ResetLayoutCommand { get; private set; }

        public InteractionRequest<ConfirmationPromptViewModel> ShowConfirmationPromptRequest { get; set; }
        public InteractionRequest<SaveWorkspaceNotification> SaveWorkspaceRequest { get; private set; }
        public InteractionRequest<ShowOptionsNotification> ShowOptionsRequest { get; private set; }
        public InteractionRequest<ConfirmationPromptViewModel> ShowStopScanningRequest { get; set; }
        public InteractionRequest<GesturesListViewModel> ShowGesturesRequest { get; set; }

        /// <summary>
        /// Derived from the counter with no backing field. It is announced only when the counter
        /// moves between zero and non-zero.
        /// </summary>
        public bool IsBusy
        {
            get { return isBusyCount > 0; }
        }

        public int RibbonTabIndex
        {
            get { return ribbonTabIndex; }
            set { SetProperty(ref ribbonTabIndex, value); }
        }

        public bool IsRibbonMinimized
        {
            get { return isRibbonMinimized; }
            set { SetProperty(ref isRibbonMinimized, value); }
        }
        public string Title
        {
            get { return title; }
            set { SetProperty(ref title, value); }
        }

        public bool IsMaximized
        {
            get { return isMaximized; }
            set { SetProperty(ref isMaximized, value); }
        }

        public bool ShowScannerToolbar { get; private set; }
        public bool ShowDocumentListPane
        {
            get { return isShowingDocumentList; }
            set { SetProperty(ref isShowingDocumentList, value); }
        }
        public bool ShowMetadataPane
        {
            get { return isShowingMetadata; }
            set { SetProperty(ref isShowingMetadata, value); }
        }
        public bool ShowMessageLogPane
        {
            get { return isShowingMessageLog; }
            set { SetProperty(ref isShowingMessageLog, value); }
        }
        /// <summary>
        /// True only when the center view is a SingleDocumentView and the image toggle is checked.
        /// A change in either input is announced by CenterRegion_Navigated or the toggle's
        /// IsCheckedChanged handler.
        /// </summary>
        public bool ShowImagePane
        {
            get { return IsSingleDocumentMode && ToggleImagePaneCommand.IsChecked(); }
        }
        public bool ShowTextPane
        {
            get { return IsSingleDocumentMode && ToggleTextPaneCommand.IsChecked(); }
        }
        public bool ShowDocumentThumbnailsPane
        {
            get { return IsSingleDocumentMode && ToggleDocumentThumbnailsPaneCommand.IsChecked(); }
        }
        public bool IsSingleDocumentMode
        {
            get { return GetIsSingleDocumentMode(); }
        }
        public bool AllowReviewDocuments
        {
            // This returns a constant false, so anything bound to it always sees document review
            // as not allowed.
            get { return false; }
        }
        public IEventAggregator EventAggregator
        {
            get { return eventAggregator; }
        }
        public ToastNotificationCollection ApplicationMessages { get; private set; }
        /// <summary>
        /// These names are the keys CreateDefaultLayout uses in the layout's width, height and
        /// visibility dictionaries. The view must use the same strings for the saved layout to
        /// apply.
        /// </summary>
        public static string MessageLogRowName { get { return "MessageLogRow"; } }
        public static string ScannedPagesRowName { get { return "ScannedPagesRow"; } }
        public static string DocumentListColumnName { get { return "DocumentListColumn"; } }
        public static string DocumentContentColumnName { get { return "DocumentContentColumn"; } }
        public static string ScannedPagesColumnName { get { return "ScannedPagesColumn"; } }
        public static string MetadataColumnName { get { return "MetadataColumn"; } }

        /// <summary>
        /// Returns null while ILocalDocumentService is unregistered and checks again on each
        /// access. Once resolved, the instance is cached for later calls.
        /// </summary>
        private ILocalDocumentService DocumentService
        {
            get
            {
                if (documentService == null && container.IsRegistered<ILocalDocumentService>())
                {
                    documentService = container.Resolve<ILocalDocumentService>();
                }
                return documentService;
            }
        }

        /// <summary>
        /// The setter detaches Navigated from the old region before attaching it to the new one, so
        /// at most one region's navigation is handled. Assigning the same region again still leaves
        /// exactly one subscription.
        /// </summary>
        private IRegion CenterRegion
        {
            get { return centerRegion; }
            set
            {
                try
                {
                    if (centerRegion != null)
                    {
                        centerRegion.NavigationService.Navigated -= CenterRegion_Navigated;
                    }
                    centerRegion = value;
                    if (centerRegion != null)
                    {
                        centerRegion.NavigationService.Navigated += CenterRegion_Navigated;
                    }
                }
                catch (Exception ex)
                {
                    ex.HandleApplicationException();
                }
            }
        }

        /// <summary>
        /// The callback receives Confirmed and DoNotShowAgain read from the same instance that was
        /// raised, after the dialog closes. If raising throws, the exception is handled and the
        /// callback never runs.
        /// </summary>
        public void ShowConfirmationPrompt(string message, string title, Action<bool, bool> callback)
        {
            try
            {
                var viewModel = new ConfirmationPromptViewModel();
                viewModel.Title = title;
                viewModel.Content = message;
                viewModel.ShowDoNotShowAgainCheckbox = true;
                ShowConfirmationPromptRequest.Raise(viewModel, (ConfirmationPromptViewModel modifiedViewModel) =>
                {
                    callback.Invoke(viewModel.Confirmed, viewModel.DoNotShowAgain);
                });
            }
            catch (Exception ex)
            {
                ex.HandleApplicationException();
            }
        }

        /// <summary>
        /// Handles only navigation to "ApplicationView" that carries parameters; every other
        /// navigation is allowed straight away at the end. When the prompt option is on and the
        /// current workspace still holds documents, the decision is deferred to the prompt.
        /// Otherwise the navigation is allowed and the new configuration is opened at once.
        /// </summary>
        public void ConfirmNavigationRequest(NavigationContext navigationContext, Action<bool> continuationCallback)
        {
            try
            {
                // The URI is compared to its original string case-insensitively, so
                // "applicationview" matches as well. Count() > 0 separates real workspace switches
                // from parameterless navigation.
                if (navigationContext.Uri.OriginalString.Equals("ApplicationView", StringComparison.InvariantCultureIgnoreCase) && navigationContext.Parameters.Count() > 0)
                {
                    // The "AppConfiguration" parameter carries the configuration the user is
                    // switching to.
                    var newAppConfig = navigationContext.Parameters["AppConfiguration"] as ApplicationConfiguration;
                    if (optionsService.GetOption<bool>("Prompts", "ConfirmWhenClosingWorkspaceWithDocuments"))
                    {
                        var currentConfiguration = appManager.GetCurrentApplicationConfiguration();
                        if (currentConfiguration != null)
                        {
                            var count = DocumentService.GetDocumentCount(currentConfiguration.ID);
                            if (count > 0)
                            {
                                // With three documents pending, the message is formatted with 3,
                                // the current workspace name and the new workspace name, in that
                                // order.
                                ShowConfirmationPrompt(string.Format(Resources.Prompt_CloseWorkspaceWithUnstoredDocuments, count, currentConfiguration.Name, newAppConfig.Name), Resources.Prompt_OpenWorkspace, (bool confirmed, bool doNotShowAgain) =>
                                {
                                    if (confirmed)
                                    {
                                        if (doNotShowAgain)
                                        {
                                            optionsService.SetOption<bool>("Prompts", "ConfirmWhenClosingWorkspaceWithDocuments", false);
                                        }
                                        // The continuation is invoked before the layout and
                                        // current configuration are switched, so the navigation
                                        // proceeds first and the new workspace is opened after it.
                                        continuationCallback.Invoke(true);
                                        OpenNewConfiguration(newAppConfig);
                                    }
                                    else
                                    {
                                        // Cancelling leaves the current workspace open and the
                                        // navigation is refused.
                                        continuationCallback.Invoke(false);
                                    }
                                });
                                // Returning here keeps the final continuation below from running,
                                // so the navigation waits for the user's answer instead of
                                // proceeding right away.
                                return;
                            }
                        }
                    }
                    // Reached when the prompt option is off, there is no current configuration, or
                    // it has no documents.
                    continuationCallback.Invoke(true);
                    OpenNewConfiguration(newAppConfig);
                    return;
                }
            }
            catch (Exception ex)
            {
                // After a handled exception, control falls through and the navigation is allowed.
                ex.HandleApplicationException();
            }
            continuationCallback.Invoke(true);
        }

        /// <summary>
        /// A configuration with no saved layout gets the per-user layout from the layout file, or
        /// the default layout. The ribbon is reset to its first tab, and the layout is loaded
        /// before the configuration becomes current.
        /// </summary>
        private void OpenNewConfiguration(ApplicationConfiguration newAppConfig)
        {
            if (newAppConfig.LayoutInformation == null)
            {
                LoadNonWorkspaceLayout();
            }
            else
            {
                layoutService.LoadLayout(newAppConfig.LayoutInformation);
            }
            RibbonTabIndex = 0;
            appManager.SetCurrentApplicationConfiguration(newAppConfig, false);
        }

        /// <summary>
        /// Always true, so Prism reuses this instance for every navigation request aimed at it.
        /// </summary>
        public bool IsNavigationTarget(NavigationContext navigationContext)
        {
            return true;
        }

        public void OnNavigatedFrom(NavigationContext navigationContext)
        {
        }

        public void OnNavigatedTo(NavigationContext navigationContext)
        {
        }

        /// <summary>
        /// Returns true only when shutdown has been requested. It returns false while waiting on a
        /// prompt or after a cancel; a confirmed prompt calls this method again. suppressPrompt
        /// skips only the unstored-documents prompt and never the scanning prompt.
        /// </summary>
        internal bool ExitApplication(bool suppressPrompt)
        {
            try
            {
                // The scanning service is optional. Without a registration, the scanning check is
                // skipped.
                if (container.IsRegistered<IScanningService>())
                {
                    var scanningService = container.Resolve<IScanningService>();
                    if (scanningService != null && scanningService.IsScanning)
                    {
                        if (optionsService.GetOption<bool>("Prompts", "ConfirmWhenClosingAppWhileScanning"))
                        {
                            var viewModel = new ConfirmationPromptViewModel();
                            viewModel.Content = Resources.Prompt_MustStopScanningBeforeClosingApplication;
                            viewModel.Title = Resources.Prompt_ScanningInProgress;
                            viewModel.ShowDoNotShowAgainCheckbox = true;
                            // On confirmation, scanning is stopped and the method is re-entered
                            // with the same suppressPrompt, so the document check still runs. That
                            // call's result is discarded because the outer call has already
                            // returned false.
                            ShowStopScanningRequest.Raise(viewModel, (ConfirmationPromptViewModel modifiedViewModel) =>
                            {
                                if (modifiedViewModel.DoNotShowAgain)
                                {
                                    optionsService.SetOption<bool>("Prompts", "ConfirmWhenClosingAppWhileScanning", false);
                                }
                                if (modifiedViewModel.Confirmed)
                                {
                                    scanningService.StopScanning();
                                    ExitApplication(suppressPrompt);
                                }
                            });
                        }
                        else
                        {
                            // With the prompt turned off, scanning is stopped and the method is
                            // re-entered. The recursion ends once IsScanning reports false.
                            scanningService.StopScanning();
                            return ExitApplication(suppressPrompt);
                        }
                        return false;
                    }
                }

            }
            catch { }
            if (!suppressPrompt && optionsService.GetOption<bool>("Prompts", "ConfirmWhenClosingWorkspaceWithDocuments"))
            {

                var currentConfiguration = appManager.GetCurrentApplicationConfiguration();
                if (currentConfiguration != null)
                {
                    var count = DocumentService.GetDocumentCount(currentConfiguration.ID);
                    if (count > 0)
                    {
                        // The message is formatted with the number of unstored documents.
                        // Confirming calls ExitApplication(true), so this prompt is not shown a
                        // second time.
                        ShowConfirmationPrompt(string.Format(Resources.Prompt_CloseApplicationWithUnstoredDocuments, count), Resources.Prompt_CloseApplication, (bool confirmed, bool doNotShowAgain) =>
                        {
                            if (confirmed)
                            {
                                if (doNotShowAgain)
                                {
                                    optionsService.SetOption<bool>("Prompts", "ConfirmWhenClosingWorkspaceWithDocuments", false);
                                }
                                ExitApplication(true);
                            }
                        });
                        return false;
                    }
                }
            }

            // The configuration is saved while it is still current, then cleared. Options are
            // saved after any "do not show again" change made by the prompts above.
            SaveCurrentConfiguration();
            appManager.SetCurrentApplicationConfiguration(null, false);
            optionsService.SaveOptions();

            // A layout that belongs to a workspace was already stored with that workspace. Only
            // the non-workspace layout goes to the per-user file.
            if (!layoutService.CurrentLayout.IsLayoutForWorkspace)
            {
                SaveNonWorkspaceLayout();
            }

            Application.Current.Shutdown();
            return true;
        }


        /// <summary>
        /// Returns the ID of the saved configuration. It returns null when the current
        /// configuration is not a WorkspaceConfiguration, when a non-user save finds a
        /// non-temporary workspace, or on failure. It returns an empty string when a temporary
        /// workspace with no documents is cleaned up. A user save overwrites a same-named
        /// workspace, saves the current one in place, or creates a new one.
        /// </summary>
        private string SaveCurrentConfiguration(bool userInitiatedSave = false, string name = null, WorkspaceConfiguration existingConfiguration = null)
        {
            try
            {
                string configID = null;
                var config = appManager.GetCurrentApplicationConfiguration() as WorkspaceConfiguration;
                if (config == null)
                {
                    return configID;
                }
                if (userInitiatedSave)
                {
                    // to potentially delete prior file we should cache the data location
                    string dataLocation = string.Empty;
                    // Only a temporary workspace has its data file removed. The path is captured
                    // now because the configuration it belongs to may be replaced below.
                    if (config.IsTemporary)
                    {
                        dataLocation = config.Configuration.DataLocation;
                    }
                    if (existingConfiguration != null)
                    {
                        // Overwriting keeps the existing ID but stamps the new name and the
                        // current UTC time. It copies the engine, layout, processing items and
                        // storage method from the current workspace, then makes the overwritten
                        // one current.
                        existingConfiguration.Configuration = new ConfigurationItem(name, string.Empty, existingConfiguration.ID, ConfigurationType.Workspace, string.Empty, DateTime.UtcNow);
                        existingConfiguration.Engine = config.Engine;
                        // Save the console layout
                        existingConfiguration.LayoutInformation = layoutService.CurrentLayout.Clone();
                        existingConfiguration.SetProcessConfigurationItems(config.GetProcessingConfigurationItems());
                        existingConfiguration.StorageMethod = config.StorageMethod;
                        workspaceService.SaveWorkspaceConfiguration(existingConfiguration);
                        appManager.SetCurrentApplicationConfiguration(existingConfiguration, true);
                        configID = existingConfiguration.ID;
                    }
                    else if (config.Name.Equals(name, StringComparison.OrdinalIgnoreCase))
                    {
                        // The same configuration keeps its data location, so its file stays.
                        dataLocation = string.Empty;
                        // Saved in place. The current configuration object stays current and its
                        // data file is kept.
                        config.IsTemporary = false;
                        // Save the console layout
                        config.LayoutInformation = layoutService.CurrentLayout.Clone();
                        workspaceService.SaveWorkspaceConfiguration(config);
                        configID = config.ID;
                    }
                    else
                    {
                        // A fresh WorkspaceConfiguration provides the new ID that the
                        // ConfigurationItem is built with.
                        var saveConfiguration = new WorkspaceConfiguration();
                        saveConfiguration.Configuration = new ConfigurationItem(name, string.Empty, saveConfiguration.ID, ConfigurationType.Workspace, string.Empty, DateTime.UtcNow);
                        saveConfiguration.Engine = config.Engine;
                        saveConfiguration.IsTemporary = false;
                        saveConfiguration.Name = name;
                        // Save the console layout
                        saveConfiguration.LayoutInformation = layoutService.CurrentLayout.Clone();
                        saveConfiguration.SetProcessConfigurationItems(config.GetProcessingConfigurationItems());
                        saveConfiguration.StorageMethod = config.StorageMethod;
                        workspaceService.SaveWorkspaceConfiguration(saveConfiguration);
                        appManager.SetCurrentApplicationConfiguration(saveConfiguration, true);
                        configID = saveConfiguration.ID;
                    }

                    // Runs only after the new configuration has been saved. A failure to delete
                    // the old temporary data file is ignored.
                    try
                    {
                        if (!string.IsNullOrEmpty(dataLocation))
                        {
                            File.Delete(dataLocation);
                        }
                    }
                    catch { }
                }
                else if (config.IsTemporary)
                {
                    configID = CleanupWorkspace(config);
                }
                return configID;
            }
            catch (Exception ex)
            {
                ex.HandleApplicationException();
                Exception exception = new QuickFieldsException(Resources.ErrorFailedToSave);
                exception.DisplayUIException(severity: NotificationSeverity.Error);
                return null;
            }
        }

        /// <summary>
        /// A null or empty ID clears the default flag and leaves the stored ID unchanged. An empty
        /// ID from CleanupWorkspace therefore removes the default.
        /// </summary>
        private void SaveDefaultWorkspaceID(string workspaceConfigID)
        {
            if (string.IsNullOrEmpty(workspaceConfigID))
            {
                optionsService.SetOption<bool>("Startup", "HasDefaultWorkspace", false);
            }
            else
            {
                optionsService.SetOption<bool>("Startup", "HasDefaultWorkspace", true);
                optionsService.SetOption<string>("Startup", "DefaultWorkspace", workspaceConfigID);
            }
        }

        /// <summary>
        /// Returns null when the flag is false, even if an old ID is still stored.
        /// </summary>
        private string LoadDefaultWorkspaceID()
        {
            if (optionsService.GetOption<bool>("Startup", "HasDefaultWorkspace"))
            {
                return optionsService.GetOption<string>("Startup", "DefaultWorkspace");
            }
            return null;
        }

        /// <summary>
        /// Shows the save dialog with all known workspaces, the default workspace name and whether
        /// the current workspace is a storage method. The confirmed result is then saved through
        /// SaveCurrentConfiguration.
        /// </summary>
        private void SaveWorkspace()
        {
            try
            {
                // Task.Run starts the async call without the UI synchronization context, so its
                // awaits do not need to resume on the thread that .Result blocks.
                var workspaceConfigurations = Task.Run(() => { return workspaceService.GetAllWorkspacesAsync(); }).Result;
                var currentConfiguration = appManager.GetCurrentApplicationConfiguration();
                var currentIsStorageMethod = false;
                if (currentConfiguration is WorkspaceConfiguration && ((WorkspaceConfiguration)currentConfiguration).Configuration != null && ((WorkspaceConfiguration)currentConfiguration).Configuration.ConfigurationType == ConfigurationType.StorageMethod)
                {
                    currentIsStorageMethod = true;
                }
                // Load current default from options
                var defaultWorkspaceID = LoadDefaultWorkspaceID();
                // The default name is found by matching the stored default ID against the
                // workspace list. It stays empty when no default is set or the ID is no longer
                // listed.
                var defaultID = workspaceConfigurations.FirstOrDefault((ConfigurationItem w) =>
                {
                    return w.ID == defaultWorkspaceID;
                });
                string defaultName = string.Empty;
                if (defaultID != null)
                {
                    defaultName = defaultID.Name;
                }
                var saveWorkspaceNotification = new SaveWorkspaceNotification(appManager.GetCurrentApplicationConfiguration().Name, workspaceConfigurations, currentIsStorageMethod, defaultName, batchManager);
                saveWorkspaceNotification.Title = Resources.SaveWorkspaceTitle;
                SaveWorkspaceRequest.Raise(saveWorkspaceNotification, (SaveWorkspaceNotification returned) =>
                {
                    if (returned != null && returned.Confirmed)
                    {
                        // Matching by name ignores case. When a match exists, its full
                        // configuration is loaded and overwritten instead of creating a second
                        // workspace with the same name.
                        var existingConfiguration = workspaceConfigurations.FirstOrDefault((ConfigurationItem i) =>
                            {
                                return i.Name.Equals(returned.WorkspaceName, StringComparison.OrdinalIgnoreCase);
                            });
                        WorkspaceConfiguration workspaceConfiguration = null;
                        if (existingConfiguration != null)
                        {
                            workspaceConfiguration = workspaceService.LoadWorkspaceConfiguration(existingConfiguration);
                        }
                        var configID = SaveCurrentConfiguration(true, returned.WorkspaceName, workspaceConfiguration);
                        // The default is updated only when the saved name equals the dialog's
                        // default name; otherwise the stored default stays as it was.
                        if (returned.WorkspaceName.Equals(returned.DefaultWorkspaceName, StringComparison.OrdinalIgnoreCase))
                        {
                            SaveDefaultWorkspaceID(configID);
                        }

                    }
                });
            }
            catch (Exception ex)
            {
                ex.HandleApplicationException();
                Exception exception = new QuickFieldsException(Resources.ErrorFailedToSave);
                exception.DisplayUIException(severity: NotificationSeverity.Error);
            }
        }

        /// <summary>
        /// The dialog receives the current options along with both services. The inner try lets a
        /// failure while applying confirmed options be handled inside the callback without escaping
        /// it.
        /// </summary>
        private void ShowOptions()
        {
            try
            {
                var showOptionsNotification = new ShowOptionsNotification(optionsService.GetOptions(), workspaceService, optionsService);
                showOptionsNotification.Title = Resources.OptionsDialog_Title;
                ShowOptionsRequest.Raise(showOptionsNotification, (ShowOptionsNotification returned) =>
                {
                    if (returned != null && returned.Confirmed)
                    {
                        try
                        {
                            optionsService.SetOptions(returned.Options);
                        }
                        catch (Exception ex)
                        {
                            ex.HandleApplicationException();
                        }
                    }
                });
            }
            catch (Exception ex)
            {
                ex.HandleApplicationException();
            }
        }

        /// <summary>
        /// A value starting with "http" (which also covers "https") replaces the help URL outright.
        /// Any other value replaces the last path segment of HelpURL, so a base of "a/b/start" with
        /// helpFile "topic" gives "a/b/topic".
        /// </summary>
        private void ShowHelp(string helpFile = null)
        {
            try
            {
                string helpFileUrl = Resources.HelpURL;
                if (!string.IsNullOrEmpty(helpFile))
                {
                    if (helpFile.StartsWith("http", StringComparison.InvariantCultureIgnoreCase))
                    {
                        helpFileUrl = helpFile;
                    }
                    else
                    {
                        helpFileUrl = helpFileUrl.Substring(0, helpFileUrl.LastIndexOf('/')) + "/" + helpFile;
                    }
                }
                // The resulting address is handed to Process.Start, which opens it with the
                // system's default handler.
                Process.Start(helpFileUrl);
            }
            catch (Exception ex)
            {
                // Failures are shown to the user as an error notification as well as passed to the
                // common handler.
                ex.DisplayUIException("ShowHelp", severity: NotificationSeverity.Error);
                ex.HandleApplicationException();
            }
        }

        private void ShowGesturesList()
        {

            try
            {
                // The gestures dialog is informational, so its callback does nothing.
                var viewmodel = new GesturesListViewModel();
                ShowGesturesRequest.Raise(viewmodel, (GesturesListViewModel returned) =>
                {

                });
            }
            catch (Exception ex)
            {
                ex.HandleApplicationException();
            }
        }

        private void GotoStartPage()
        {
            try
            {
                // Navigation goes through Prism, so MainRegion must exist and StartPageView must
                // be registered for navigation.
                regionManager.RequestNavigate("MainRegion", new Uri("StartPageView", UriKind.Relative));
            }
            catch (Exception ex)
            {
                ex.HandleApplicationException();
            }
        }

        /// <summary>
        /// Compares the exact type of the first active view in the center region, so a subclass of
        /// SingleDocumentView would not count. Returns false when the region is missing, has no
        /// active view, or an exception is handled.
        /// </summary>
        private bool GetIsSingleDocumentMode()
        {
            try
            {
                if (regionManager.Regions.ContainsRegionWithName("CenterRegion"))
                {
                    var activeView = regionManager.Regions["CenterRegion"].ActiveViews.FirstOrDefault();
                    if (activeView != null)
                    {
                        return activeView.GetType() == typeof(SingleDocumentView);
                    }
                }
            }
            catch (Exception ex)
            {
                ex.HandleApplicationException();
            }
            return false;
        }

        /// <summary>
        /// Each of these properties depends on which view is active in the center region, so all of
        /// them are re-announced after every navigation.
        /// </summary>
        private void CenterRegion_Navigated(object sender, RegionNavigationEventArgs e)
        {
            OnPropertyChanged("ShowDocumentThumbnailsPane");
            OnPropertyChanged("ShowImagePane");
            OnPropertyChanged("ShowTextPane");
            OnPropertyChanged("IsSingleDocumentMode");
        }
        private void ToggleImagePaneCommand_IsCheckedChanged(object sender, EventArgs e)
        {
            OnPropertyChanged("ShowImagePane");
        }
        private void ToggleTextPaneCommand_IsCheckedChanged(object sender, EventArgs e)
        {
            OnPropertyChanged("ShowTextPane");
        }
        private void ToggleDocumentThumbnailsPaneCommand_IsCheckedChanged(object sender, EventArgs e)
        {
            OnPropertyChanged("ShowDocumentThumbnailsPane");
        }

        /// <summary>
        /// Every change to the region collection re-evaluates the lookup, whether a region was
        /// added or removed.
        /// </summary>
        private void Regions_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            if (regionManager.Regions.ContainsRegionWithName("CenterRegion"))
            {
                CenterRegion = regionManager.Regions["CenterRegion"];
            }
            else
            {
                CenterRegion = null;
            }
        }

        /// <summary>
        /// The counter is clamped at zero. For example, two starts give a count of 2; the first
        /// completion drops it to 1 with no notification, and the second drops it to 0 and
        /// notifies. An extra completion drops it to -1, which is reset to 0 and notifies again.
        /// </summary>
        private void StoringCompleted(object obj)
        {
            isBusyCount--;
            if (isBusyCount <= 0)
            {
                isBusyCount = 0;
                OnPropertyChanged("IsBusy");
            }
        }

        /// <summary>
        /// IsBusy is announced only on the step from 0 to 1. Further overlapping starts just raise
        /// the count.
        /// </summary>
        private void StoringStarted(object obj)
        {
            isBusyCount++;
            if (isBusyCount == 1)
            {
                OnPropertyChanged("IsBusy");
            }
        }

        /// <summary>
        /// Processing and storing share one counter, so IsBusy stays true until every started
        /// operation of either kind has completed.
        /// </summary>
        private void ProcessingCompleted(ProcessingCompletedEventArgs obj)
        {
            isBusyCount--;
            if (isBusyCount <= 0)
            {
                isBusyCount = 0;
                OnPropertyChanged("IsBusy");
            }
        }

        private void ProcessingStarted(object obj)
        {
            isBusyCount++;
            if (isBusyCount == 1)
            {
                OnPropertyChanged("IsBusy");
            }
        }

        /// <summary>
        /// With a configuration, the title becomes "&lt;application title&gt; - &lt;workspace
        /// name&gt;"; otherwise it is the plain application title. Notifications left over from the
        /// previous workspace are cleared by their IDs.
        /// </summary>
        private void HandleOpenWorkspaceEvent(OpenApplicationConfigurationEventArgs e)
        {
            if (e.NewConfiguration != null)
            {
                Title = string.Format("{0} - {1}", Resources.QFScanningTitle, e.NewConfiguration.Name);
            }
            else
            {
                Title = Resources.QFScanningTitle;
            }
            // clear any messages
            ApplicationMessages.ClearNotifications("TemplatesFailed", null);
            ApplicationMessages.ClearNotifications("FieldsFailed", null);
            ApplicationMessages.ClearNotifications("TemplateFieldsFailed", null);
            ApplicationMessages.ClearNotifications("TagsFailed", null);
            ApplicationMessages.ClearNotifications("StorageLocationsFailed", null);
        }


        /// <summary>
        /// A temporary workspace that still holds documents is saved and its ID returned. One
        /// without documents has its data file deleted and an empty string returned.
        /// </summary>
        private string CleanupWorkspace(WorkspaceConfiguration workspaceConfig)
        {
            string configID = string.Empty;
            if (batchManager.HasDocuments(workspaceConfig.ID))
            {
                workspaceService.SaveWorkspaceConfiguration(workspaceConfig);
                configID = workspaceConfig.ID;
            }
            else
            {
                if (File.Exists(workspaceConfig.Configuration.DataLocation))
                {
                    File.Delete(workspaceConfig.Configuration.DataLocation);
                }
            }
            return configID;
        }

        /// <summary>
        /// Only temporary workspaces are cleaned up on close. Saved workspaces are left as they
        /// are.
        /// </summary>
        private void HandleCloseWorkspaceEvent(WorkspaceConfiguration workspaceConfig)
        {
            if (workspaceConfig.IsTemporary)
            {
                CleanupWorkspace(workspaceConfig);
            }
        }

        /// <summary>
        /// A message is added. A null message is used as a request to clear the notifications with
        /// the given ID.
        /// </summary>
        private void HandleShowMessageEvent(ShowMessageEventArgs e)
        {
            if (e.Message != null)
            {
                ApplicationMessages.Add(e.Message);
            }
            else
            {
                ApplicationMessages.ClearNotifications(e.ID, null);
            }
        }

        /// <summary>
        /// BeginInvoke queues the change onto the UI dispatcher without waiting. A non-empty
        /// message adds a toast built from the event's fields; an empty one clears notifications
        /// with the event's ID.
        /// </summary>
        private void HandleRequestUIForException(object sender, QuickFieldsExceptionEventArgs e)
        {
            if (!string.IsNullOrEmpty(e.Message))
            {
                var notification = new ToastNotificationViewModel(e.Message, e.Details, e.ID, e.Severity);
                Application.Current.Dispatcher.BeginInvoke(new Action<ToastNotificationViewModel>(ApplicationMessages.Add), notification);
            }
            else
            {
                System.Windows.Application.Current.Dispatcher.BeginInvoke(new Action<string, ToastNotificationViewModel>(ApplicationMessages.ClearNotifications), e.ID, null);
            }
        }

        /// <summary>
        /// The per-user folder under the roaming application data directory. It holds both the pane
        /// layout file and the window layout file.
        /// </summary>
        private string LayoutFileFolder
        {
            get
            {
                return Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), @"Obnevio\Quick Fields\Scanning");
            }
        }

        private string LayoutFilePath
        {
            get
            {
                return Path.Combine(LayoutFileFolder, "layout.xml");
            }
        }

        private string WindowLayoutFilePath
        {
            get
            {
                return Path.Combine(LayoutFileFolder, "application_layout.xml");
            }
        }

        /// <summary>
        /// Any failure, including a missing file or unreadable XML, falls back to a clone of the
        /// default layout. A loaded layout is marked as not belonging to a workspace, so
        /// ExitApplication writes it back to this file.
        /// </summary>
        private void LoadNonWorkspaceLayout()
        {
            LayoutInformation layout = null;
            try
            {
                if (File.Exists(LayoutFilePath))
                {
                    using (var reader = XmlReader.Create(LayoutFilePath))
                    {
                        var serializer = new DataContractSerializer(typeof(LayoutInformation));
                        // If the file holds something other than LayoutInformation, the cast
                        // yields null and the next line throws. The catch then resets layout to
                        // null, so the default layout is used.
                        layout = serializer.ReadObject(reader) as LayoutInformation;
                        layout.IsLayoutForWorkspace = false;
                    }
                }
            }
            catch
            {
                layout = null;
            }
            if (layout == null)
            {
                layout = layoutService.DefaultLayout.Clone();
            }
            layoutService.LoadLayout(layout);
        }

        /// <summary>
        /// Creates the folder when needed and writes the current layout as UTF-8 XML without a
        /// declaration. Any error is ignored, and the previous file, if any, may remain.
        /// </summary>
        private void SaveNonWorkspaceLayout()
        {
            try
            {
                if (!Directory.Exists(LayoutFileFolder))
                {
                    Directory.CreateDirectory(LayoutFileFolder);
                }

                XmlWriterSettings settings = new XmlWriterSettings();
                settings.Encoding = Encoding.UTF8;
                settings.OmitXmlDeclaration = true;
                settings.ConformanceLevel = ConformanceLevel.Auto;

                using (XmlWriter writer = XmlWriter.Create(LayoutFilePath, settings))
                {
                    DataContractSerializer serializer = new DataContractSerializer(typeof(LayoutInformation));
                    serializer.WriteObject(writer, layoutService.CurrentLayout);
                    writer.Close();
                }
            }
            catch { }
        }

        /// <summary>
        /// Returns null when the file is missing or cannot be read as a WindowLayoutInfo, so
        /// callers must handle null.
        /// </summary>
        public WindowLayoutInfo LoadWindowLayout()
        {
            WindowLayoutInfo layoutInfo = null;
            try
            {
                if (File.Exists(WindowLayoutFilePath))
                {
                    using (var reader = XmlReader.Create(WindowLayoutFilePath))
                    {
                        var serializer = new DataContractSerializer(typeof(WindowLayoutInfo));
                        layoutInfo = serializer.ReadObject(reader) as WindowLayoutInfo;
                    }
                }
            }
            catch
            {
                layoutInfo = null;
            }
            return layoutInfo;
        }

        /// <summary>
        /// Uses the same folder and writer settings as the pane layout, in its own file. Errors are
        /// ignored.
        /// </summary>
        public void SaveWindowLayout(WindowLayoutInfo layoutInfo)
        {
            try
            {
                if (!Directory.Exists(LayoutFileFolder))
                {
                    Directory.CreateDirectory(LayoutFileFolder);
                }

                XmlWriterSettings settings = new XmlWriterSettings();
                settings.Encoding = Encoding.UTF8;
                settings.OmitXmlDeclaration = true;
                settings.ConformanceLevel = ConformanceLevel.Auto;

                using (XmlWriter writer = XmlWriter.Create(WindowLayoutFilePath, settings))
                {
                    DataContractSerializer serializer = new DataContractSerializer(typeof(WindowLayoutInfo));
                    serializer.WriteObject(writer, layoutInfo);
                    writer.Close();
                }
            }
            catch { }
        }

        /// <summary>
        /// Builds the fallback layout keyed by the names above and by SingleDocumentViewModel's
        /// pane names. "*" entries share the remaining space and numeric entries are fixed sizes.
        /// The message log and text panes start hidden, and every other pane starts visible.
        /// </summary>
        private LayoutInformation CreateDefaultLayout()
        {
            var layout = new LayoutInformation();
            layout.IsLayoutForWorkspace = false;
            layout.ColumnWidths[DocumentListColumnName] = "300";
            layout.ColumnWidths[DocumentContentColumnName] = "*";
            layout.PaneVisibility[DocumentListColumnName] = true;
            layout.PaneVisibility[DocumentContentColumnName] = true;
            layout.ColumnWidths[ScannedPagesColumnName] = "*";
            layout.ColumnWidths[MetadataColumnName] = "300";
            layout.PaneVisibility[ScannedPagesColumnName] = true;
            layout.PaneVisibility[MetadataColumnName] = true;
            layout.RowHeights[ScannedPagesRowName] = "*";
            layout.RowHeights[MessageLogRowName] = "250";
            layout.PaneVisibility[ScannedPagesRowName] = true;
            layout.PaneVisibility[MessageLogRowName] = false;
            layout.ColumnWidths[SingleDocumentViewModel.ImagePaneColumnName] = "*";
            layout.ColumnWidths[SingleDocumentViewModel.TextPaneColumnName] = "*";
            layout.PaneVisibility[SingleDocumentViewModel.ImagePaneColumnName] = true;
            layout.PaneVisibility[SingleDocumentViewModel.TextPaneColumnName] = false;
            layout.RowHeights[SingleDocumentViewModel.ViewerPanesRowName] = "*";
            layout.RowHeights[SingleDocumentViewModel.ThumbnailPaneRowName] = "150";
            layout.PaneVisibility[SingleDocumentViewModel.ViewerPanesRowName] = true;
            layout.PaneVisibility[SingleDocumentViewModel.ThumbnailPaneRowName] = true;
            layout.UseCompactLayout = false;

            return layout;
        }

        /// <summary>
        /// Any exception, whether from fetching the license, validating it or the process check, is
        /// shown as an error notification instead of stopping construction. A grace-period license
        /// adds a warning with the number of days left.
        /// </summary>
        private void LicenseCheck()
        {
            try
            {
                var license = licenseService.GetApplicationLicense();
                license.Validate();
                CheckProcessCountLimit(license);

                if (license.IsGracePeriod)
                {
                    ApplicationMessages.Add(new ToastNotificationViewModel(string.Format(Resources.LicenseGracePeriod, license.GraceDaysLeft), severity: NotificationSeverity.Warning));
                }
            }
            catch (Exception e)
            {
                ApplicationMessages.Add(new ToastNotificationViewModel(e.Message, severity: NotificationSeverity.Error));
            }
        }

        /// <summary>
        /// A license with one particular feature skips the limit. Otherwise one running instance is
        /// allowed, or with the terminal-server feature the Databases value, meaning no limit when
        /// it is null. For example, with Databases at 3 and four instances running, the message is
        /// shown and the process exits.
        /// </summary>
        private void CheckProcessCountLimit(IApplicationLicense license)
        {
            if (license != null && license.HasFeature("Quick Fields Agent"))
            {
                return;
            }

            int maxNumberOfProcesses = 1; // device licensing
            int deviceCount = 1;
            if (license != null && license.HasFeature("Terminal Server"))
            {
                // terminal server licensing
                maxNumberOfProcesses = license.Databases ?? int.MaxValue;
            }

            if (deviceCount != 0 && GetProcessCount() > maxNumberOfProcesses)
            {
                UIUtil.ShowMessageBox(string.Format(Resources.TooManyProcesses, maxNumberOfProcesses), MessageBoxButton.OK, false, true);
                // Environment.Exit ends the process at once with exit code 1, without running the
                // rest of the constructor.
                Environment.Exit(1);
            }
        }

        /// <summary>
        /// Counts processes with the same name as the entry assembly's file, including this one.
        /// Any failure returns 0, which never exceeds the limit.
        /// </summary>
        private int GetProcessCount()
        {
            try
            {
                return Process.GetProcessesByName(Path.GetFileNameWithoutExtension(Assembly.GetEntryAssembly().Location)).Length;
            }
            catch
            {
                return 0;
            }
        }
    }
}
