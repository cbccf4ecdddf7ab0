/*
 * Backs a start page with four lists (recent items, sessions, workspaces and batches), each
 * holding OpenItemViewModel entries, and opens a chosen configuration by navigating MainRegion to
 * ApplicationView with a WorkspaceConfiguration parameter. The constructor runs the session,
 * workspace and batch loads in parallel, and each load adds to the bound collections through the
 * UI dispatcher. Orphaned batches are loaded only after all three finish, because that step relies
 * on usedBatchConfigIDs and on the Batches count. A workspace given on the command line, or the
 * stored default, is resolved at construction and opened later, when the IsActive setter runs. A
 * timer polls for changed sessions, and event-aggregator subscriptions keep the lists current as
 * configurations are opened, closed or the server changes.
 */
using Microsoft.Practices.Prism;
using Microsoft.Practices.Prism.Commands;
using Microsoft.Practices.Prism.Mvvm;
using Microsoft.Practices.Prism.PubSubEvents;
using Microsoft.Practices.Prism.Regions;
using Microsoft.Practices.Prism.Interactivity.InteractionRequest;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Threading;
using Obnevio.QuickFields.Configuration;
using Obnevio.QuickFields.Events;
using Obnevio.QuickFields.Interfaces;
using Obnevio.QuickFields.ViewModels;
using System.Threading.Tasks;
using System.Timers;
using Obnevio.QuickFields.ExceptionHandling;
using Obnevio.QuickFields.Models;

namespace Obnevio.QuickFields.Scanning.ViewModels
{
    /// <summary>
    /// Implements IActiveAware, so the region host sets IsActive; that setter is the point where a
    /// pending command-line or default workspace is opened.
    /// </summary>
    public class StartPageOpenViewModel : BindableBase, IActiveAware
    {
        readonly IRegionManager regionManager;
        readonly IConfigurationService configurationService;
        readonly IBatchService batchManager;
        readonly IWorkspaceService workspaceService;
        readonly IOptionsService optionsService;
        readonly ILocalDocumentService documentService;
        readonly IEventAggregator eventAggregator;
        readonly IScanningService scanningService;
        readonly IApplicationManagementService appManger;
        /// <summary>
        /// Running total of the document counts shown in Batches, kept up to date by AddBatchItem;
        /// BatchDocumentCount and HasBatchDocuments read it.
        /// </summary>
        private int batchDocumentCount = 0;
        private bool isActive = false;
        /// <summary>
        /// Re-entrancy flag for OpenItem(WorkspaceConfiguration), exposed through IsOpeningItem so
        /// the view can bind to it.
        /// </summary>
        private bool isOpeningItem = false;
        /// <summary>
        /// Started only in command-line mode; each ScanningStopped or DocumentSaved event restarts
        /// it, so the application shuts down 60 seconds after the last such event.
        /// </summary>
        private DispatcherTimer exitTimer = null;
        /// <summary>
        /// AutoReset is turned off and the tick handler restarts the timer in a finally block, so
        /// two polls never overlap.
        /// </summary>
        private System.Timers.Timer refreshSessionsTimer = null;
        /// <summary>
        /// Guards OpenSelectedItem against being entered again while it is already running.
        /// </summary>
        private bool isOpening = false;
        /// <summary>
        /// Set only by LoadCommandLineWorkspace from the value after "-w"; IsActive opens it each
        /// time it is set while this is non-null.
        /// </summary>
        private WorkspaceConfiguration commandLineWorkspace = null;
        private OpenItemViewModel selectedRecentItem;
        private OpenItemViewModel selectedSession;
        private OpenItemViewModel selectedWorkspace;
        private OpenItemViewModel selectedBatch;
        /// <summary>
        /// Scanning in command-line mode needs both this flag and processingConfigurationsLoaded;
        /// whichever of the two events arrives second starts the scan.
        /// </summary>
        private bool engineLoaded = false;
        private bool processingConfigurationsLoaded = false;
        /// <summary>
        /// Resolved from the Startup options; OpenItem clears it once navigation is requested, so
        /// IsActive opens it only once.
        /// </summary>
        private WorkspaceConfiguration DefaultWorkspaceConfiguration = null;
        /// <summary>
        /// The order of entries fixes the tab index used everywhere else: 0 recent, 1 sessions, 2
        /// workspaces, 3 batches.
        /// </summary>
        private List<StartPageContentItem> Options { get; set; }
        /// <summary>
        /// -1 means no tab is selected yet; AddRecentItem moves it to 0 when the first recent item
        /// arrives.
        /// </summary>
        private int selectedIndex = -1;

        // Hashset to keep track of which Workspace / Processing Cfg IDs have orphaned batch items
        private HashSet<string> usedBatchConfigIDs = new HashSet<string>();


        /// <summary>
        /// Setup order matters: collections and commands must exist before the background loads
        /// touch them, and the command-line check runs synchronously while those loads are still in
        /// flight.
        /// </summary>
        public StartPageOpenViewModel(IRegionManager regionManager,
            IEventAggregator eventAggregator,
            IConfigurationService configService,
            IWorkspaceService workspaceService,
            IBatchService batchManager,
            IOptionsService optionService,
            ILocalDocumentService documentService,
            IScanningService scanningService,
            IApplicationManagementService appManger,
            StartPageViewModel startPageViewModel)
        {
            this.regionManager = regionManager;
            this.configurationService = configService;
            this.workspaceService = workspaceService;
            this.batchManager = batchManager;
            this.optionsService = optionService;
            this.documentService = documentService;
            this.eventAggregator = eventAggregator;
            this.scanningService = scanningService;
            this.appManger = appManger;

            // TimeSpan(days, hours, minutes, seconds), so the interval is 60 seconds.
            exitTimer = new DispatcherTimer();
            exitTimer.Interval = new TimeSpan(0, 0, 0, 60);
            exitTimer.Tick += ExitApplication;

            // refresh sessions every 5 seconds
            refreshSessionsTimer = new System.Timers.Timer(5000);
            // Fires a single time; refreshSessionsTimer_Tick starts the timer again once each poll
            // has finished.
            refreshSessionsTimer.AutoReset = false;
            refreshSessionsTimer.Elapsed += refreshSessionsTimer_Tick;
            refreshSessionsTimer.Start();

            Workspaces = new ObservableCollection<OpenItemViewModel>();
            // Sessions and RecentItems use ObservableCollectionEx because LoadSessions calls
            // ReplaceItems on one and AddRecentItem calls UpdateItem on the other.
            Sessions = new ObservableCollectionEx<OpenItemViewModel>();
            RecentItems = new ObservableCollectionEx<OpenItemViewModel>();
            Batches = new ObservableCollection<OpenItemViewModel>();

            OpenItemCommand = new DelegateCommand<OpenItemViewModel>(OpenItem);
            DeleteWorkspaceCommand = new DelegateCommand(DeleteWorkspace);
            OpenSelectedItemCommand = new DelegateCommand(OpenSelectedItem, CanOpenSelectedItem);

            // Listens to its own change notifications so that any change of selection re-evaluates
            // OpenSelectedItemCommand.
            PropertyChanged += StartPageOpenViewModel_PropertyChanged;

            ConfirmDeleteWorkspaceRequest = new InteractionRequest<ConfirmationPromptViewModel>();

            Options = new List<StartPageContentItem>();
            // The entry positions must match the index checks in CanOpenSelectedItem and
            // OpenSelectedItem and the OpenContent* getters.
            Options.Add(new StartPageContentItem(Resources.OpenRecent, "Recent", "Recent"));
            Options.Add(new StartPageContentItem(Resources.OpenSessions, "Sessions", "Sessions"));
            Options.Add(new StartPageContentItem(Resources.OpenWorkspaces, "Workspaces", "Workspaces"));
            Options.Add(new StartPageContentItem(Resources.OpenBatches, "Documents", "Batches"));

            // The handlers below keep sessions, recent items, workspaces and batches in step with
            // events raised elsewhere in the application.
            this.eventAggregator.GetEvent<QuickFieldsServerChangedEvent>().Subscribe(OnQuickFieldsServerChanged);
            this.eventAggregator.GetEvent<OpenApplicationConfigurationEvent>().Subscribe(OpenApplicationConfiguration);
            this.eventAggregator.GetEvent<CloseApplicationConfigurationEvent>().Subscribe(OnCloseApplication);

            // load sessions, batches, workspaces, then orphaned batches last
            // asynchronously to reduce some time during start count

            Task loadSessionsTask = Task.Run(() => LoadSessions());
            // Task.Run with a lambda that returns a Task gives back a proxy task, so WhenAll waits
            // for each async load to complete fully and not just for it to start.
            Task loadWSTask = Task.Run(() => LoadWorkspaces());
            Task loadBatchesTask = Task.Run(() => LoadBatches());
             
            // wait for above to prevent orphaned batches from getting improper id
            Task.WhenAll(loadSessionsTask, loadWSTask, loadBatchesTask).ContinueWith(antecedent => 
            {
                // Runs only after all three loads, because the orphan check compares against the
                // finished Batches list and the IDs gathered in usedBatchConfigIDs.
                LoadOrphanedBatches();
            });

            // When "-w" is present the stored default workspace is never resolved, even if the
            // command-line path produced nothing.
            if (!LoadCommandLineWorkspace())
            {
                LoadDefaultWorkspace();
            }
        }      

        /// <summary>
        /// Command to open the selected item
        /// </summary>
        public DelegateCommand OpenSelectedItemCommand
        {
            get;
            private set;
        }

        /// <summary>
        /// SetProperty raises PropertyChanged only when the value changes, and
        /// StartPageOpenViewModel_PropertyChanged turns that into a CanExecute refresh.
        /// </summary>
        public OpenItemViewModel SelectedRecentItem
        {
            get
            {
                return selectedRecentItem;
            }
            set
            {
                SetProperty(ref selectedRecentItem, value);
            }
        }

        public OpenItemViewModel SelectedSession
        {
            get
            {
                return selectedSession;
            }
            set
            {
                SetProperty(ref selectedSession, value);
            }
        }

        public OpenItemViewModel SelectedWorkspace
        {
            get
            {
                return selectedWorkspace;
            }
            set
            {
                SetProperty(ref selectedWorkspace, value);
            }
        }

        public OpenItemViewModel SelectedBatch
        {
            get
            {
                return selectedBatch;
            }
            set
            {
                SetProperty(ref selectedBatch, value);
            }
        }

        /// <summary>
        /// Bound flag that is true only while OpenItem(WorkspaceConfiguration) is requesting
        /// navigation.
        /// </summary>
        public bool IsOpeningItem
        {
            get
            {
                return isOpeningItem;
            }
            set
            {
                SetProperty(ref isOpeningItem, value);
            }
        }

        /// <summary>
        /// Each OpenContent* getter returns the Options entry at the fixed tab position.
        /// </summary>
        public StartPageContentItem OpenContentRecent
        {
            get { return Options[0]; }
        }

        public StartPageContentItem OpenContentSessions
        {
            get { return Options[1]; }
        }

        public StartPageContentItem OpenContentWorkspaces
        {
            get { return Options[2]; }
        }

        public StartPageContentItem OpenContentBatches
        {
            get { return Options[3]; }
        }

        public int SelectedIndex { 
            get
            {
                return selectedIndex;
            }
            set
            {
                // Callers must pass 0 to 3; any other value makes the Options lookup throw after
                // selectedIndex has already been assigned.
                if (selectedIndex != value)
                {
                    selectedIndex = value;
                    // Switches the sub-content region to the tab's view before notifying, then
                    // refreshes the command because a different selection now applies.
                    NavigateToContent(Options[selectedIndex].Navigation);
                    OnPropertyChanged("SelectedIndex");
                    OpenSelectedItemCommand.RaiseCanExecuteChanged();
                }
            }
        }


        public ObservableCollection<OpenItemViewModel> Workspaces
        {
            get;
            private set;
        }

        /// <summary>
        /// The No* properties are computed; the loaders raise their change notifications by hand
        /// after they modify the matching collection.
        /// </summary>
        public Boolean NoWorkspaces
        {
            get
            {
                return Workspaces == null || Workspaces.Count == 0;
            }
        }

        public ObservableCollectionEx<OpenItemViewModel> Sessions
        {
            get;
            private set;
        }

        public Boolean NoSessions
        {
            get
            {
                return Sessions == null || Sessions.Count == 0;
            }
        }

        public ObservableCollectionEx<OpenItemViewModel> RecentItems
        {
            get;
            private set;
        }

        public Boolean NoRecentItems
        {
            get
            {
                return RecentItems == null || RecentItems.Count == 0;
            }
        }

        public ObservableCollection<OpenItemViewModel> Batches
        {
            get;
            private set;
        }

        public Boolean NoBatches
        {
            get
            {
                return Batches == null || Batches.Count == 0;
            }
        }

        /// <summary>
        /// Empty when the total is 0 and the plain number from 1 to 100; above that it uses the
        /// MaxBatchDocumentCount format with the batches label and 100. For example, 42 shows as
        /// "42" and 150 uses the formatted text.
        /// </summary>
        public String BatchDocumentCount
        {
            get
            {
                if (batchDocumentCount == 0)
                    return String.Empty;

                if (batchDocumentCount <= 100)
                    return batchDocumentCount.ToString();

                return string.Format(Resources.MaxBatchDocumentCount, Resources.OpenBatches, 100);
            }
        }

        public bool HasBatchDocuments
        {
            get
            {
                return batchDocumentCount > 0;
            }
        }

        /// <summary>
        /// Gets or sets a value indicating whether whether this instance is active.
        /// IActiveAware
        /// </summary>
        public bool IsActive
        {
            get
            {
                return this.isActive;
            }
            // IsActiveChanged is raised only on a real change, but the open attempt below runs on
            // every set, including a set to false.
            set
            {
                if (this.isActive != value)
                {
                    this.isActive = value;
                    if (this.IsActiveChanged != null)
                    {
                        this.IsActiveChanged(this, null);
                    }
                }

                if (commandLineWorkspace != null)
                {
                    // commandLineWorkspace is never cleared, so each set of IsActive requests
                    // navigation to it again; the default is cleared inside OpenItem.
                    OpenItem(commandLineWorkspace);
                }
                else if (DefaultWorkspaceConfiguration != null)
                {
                    OpenItem(DefaultWorkspaceConfiguration);
                }
            }
        }

        public event EventHandler IsActiveChanged;

        public DelegateCommand<OpenItemViewModel> OpenItemCommand
        {
            get;
            private set;
        }

        public DelegateCommand DeleteWorkspaceCommand
        {
            get;
            private set;
        }

        public InteractionRequest<ConfirmationPromptViewModel> ConfirmDeleteWorkspaceRequest
        {
            get;
            private set;
        }

        /// <summary>
        /// Tick handler of exitTimer, reached 60 seconds after the last restart.
        /// </summary>
        private void ExitApplication(object sender, EventArgs e)
        {
            ExitApplication();
        }

        private void ExitApplication()
        {
            // Clears the current application configuration before shutting down.
            appManger.SetCurrentApplicationConfiguration(null, false);
            Application.Current.Shutdown();
        }

        /// <summary>
        /// Element 0 of the arguments is the executable path, so checks start only with more than
        /// one argument. The value after the first exact, case-sensitive "-w" is the workspace
        /// path, as in "app -w path". Returns true whenever "-w" appears, even if no value follows
        /// it.
        /// </summary>
        private bool LoadCommandLineWorkspace()
        {
            // process command line options
            String[] args = Environment.GetCommandLineArgs();
            Boolean isWorkspaceOption = false;

            if (args.Length > 1)
            {
                foreach (String arg in args)
                {
                    if (isWorkspaceOption)
                    {
                        commandLineWorkspace = workspaceService.CreateWorkspaceConfigurationFromPath(arg);
                        break;
                    }
                    if (arg.Equals("-w"))
                    {
                        isWorkspaceOption = true;
                    }
                }
            }

            // A "-w" with no usable value leaves commandLineWorkspace null, which shuts the
            // application down straight from the constructor.
            if (isWorkspaceOption)
            {
                if (commandLineWorkspace == null)
                {
                    ExitApplication();
                }
                else
                {
                    // close QF after scanning is completed
                    eventAggregator.GetEvent<ProcessingConfigurationsUpdatedEvent>().Subscribe(o =>
                    {
                        // Sets its flag and starts scanning if the engine is already loaded; if
                        // scanning did not begin, the application exits at once.
                        processingConfigurationsLoaded = true;
                        if (engineLoaded)
                        {
                            scanningService.StartScanning();
                            if (!scanningService.IsScanning)
                                ExitApplication();
                        }
                    });

                    // Mirror of the handler above, for when the scan engine finishes after the
                    // processing configurations.
                    eventAggregator.GetEvent<ScanEngineLoadedEvent>().Subscribe(o =>
                    {
                        engineLoaded = true;
                        if (processingConfigurationsLoaded)
                        {
                            scanningService.StartScanning();
                            if (!scanningService.IsScanning)
                                ExitApplication();
                        }
                    });

                    // Stop followed by Start restarts the 60-second countdown from zero.
                    eventAggregator.GetEvent<ScanningStoppedEvent>().Subscribe(o =>
                    {
                        exitTimer.Stop();
                        exitTimer.Start();
                    });

                    eventAggregator.GetEvent<DocumentSavedEvent>().Subscribe(d =>
                    {
                        exitTimer.Stop();
                        exitTimer.Start();
                    });
                }
            }

            return isWorkspaceOption;
        }

        /// <summary>
        /// Only resolves the configuration; opening it is deferred until IsActive is set. It needs
        /// both the HasDefaultWorkspace flag and a non-empty ID.
        /// </summary>
        private void LoadDefaultWorkspace()
        {
            bool hasDefault = optionsService.GetOption<bool>("Startup", "HasDefaultWorkspace");
            if (hasDefault)
            {
                var defaultWorkspaceId = optionsService.GetOption<string>("Startup", "DefaultWorkspace");
                if (!string.IsNullOrEmpty(defaultWorkspaceId))
                {
                    DefaultWorkspaceConfiguration = workspaceService.CreateWorkspaceConfigurationFromID(defaultWorkspaceId);
                }
            }
        }

        /// <summary>
        /// The OpenItem overloads chain from view model to ConfigurationItem to
        /// WorkspaceConfiguration, ending in navigation.
        /// </summary>
        private void OpenItem(OpenItemViewModel item)
        {
            OpenItem(item.ConfigurationItem);
        }

        /// <summary>
        /// Maps the current tab to its selection; with no tab (-1) or no selection it returns false
        /// and the command is disabled.
        /// </summary>
        private bool CanOpenSelectedItem()
        {
            OpenItemViewModel selected = null;

            if (SelectedIndex == 0)
            {
                selected = SelectedRecentItem;
            }
            else if (SelectedIndex == 1)
            {
                selected = SelectedSession;
            }
            else if (SelectedIndex == 2)
            {
                selected = SelectedWorkspace;
            }
            else if (SelectedIndex == 3)
            {
                selected = SelectedBatch;
            }

            return selected != null;
        }

        /// <summary>
        /// Open the currently selected item
        /// </summary>
        private void OpenSelectedItem()
        {
            // Skips the whole call if an earlier OpenSelectedItem is still in progress; the
            // finally block resets the flag even when opening throws.
            if (!isOpening)
            {
                isOpening = true;

                try
                {
                    OpenItemViewModel selected = null;

                    if (SelectedIndex == 0)
                    {
                        selected = SelectedRecentItem;
                    }
                    else if (SelectedIndex == 1)
                    {
                        selected = SelectedSession;
                    }
                    else if (SelectedIndex == 2)
                    {
                        // On the workspaces tab an entry opens only if it is marked IsWorkspace;
                        // CanOpenSelectedItem checks only that a selection exists.
                        if (SelectedWorkspace != null && SelectedWorkspace.IsWorkspace)
                            selected = SelectedWorkspace;
                    }
                    else if (SelectedIndex == 3)
                    {
                        selected = SelectedBatch;
                    }

                    if (selected != null)
                        OpenItem(selected);
                }
                finally
                {
                    isOpening = false;
                }
            }
        }

        /// <summary>
        /// Deletes the selected workspace
        /// </summary>
        private void DeleteWorkspace()
        {
            try
            {
                // Deletion needs a selected entry marked IsWorkspace; the
                // ConfirmWhenDeletingWorkspace option decides whether the user is asked first.
                if (SelectedWorkspace != null && SelectedWorkspace.IsWorkspace)
                {
                    if (optionsService.GetOption<bool>("Prompts", "ConfirmWhenDeletingWorkspace"))
                    {
                        String content = Resources.DeleteWorkspaceConfirmation_Message;
                        ConfirmationPromptViewModel confirmDeleteModel = new ConfirmationPromptViewModel()
                        {
                            Content = content,
                            Title = Resources.DeleteWorkspaceConfirmation_Title,
                            ShowDoNotShowAgainCheckbox = true
                        };

                        // The callback runs once the prompt closes; deletion happens only on
                        // confirmation, and ticking do-not-show-again turns the prompt off for
                        // later deletes.
                        ConfirmDeleteWorkspaceRequest.Raise(confirmDeleteModel, (modifiedConfirmation) =>
                        {
                            if (modifiedConfirmation.Confirmed)
                            {
                                if (modifiedConfirmation.DoNotShowAgain)
                                    optionsService.SetOption<bool>("Prompts", "ConfirmWhenDeletingWorkspace", false);

                                DeleteWorkspaceInternal();
                            }
                        });
                    }
                    else
                    {
                        DeleteWorkspaceInternal();
                    }
                }
            }
            catch (Exception ex)
            {
                ex.HandleApplicationException();
            }
        }

        private void DeleteWorkspaceInternal()
        {
            try
            {
                // Reads SelectedWorkspace when deletion actually runs, which after a prompt is
                // when the callback fires.
                OpenItemViewModel workspaceToRemove = SelectedWorkspace;
                // The service delete comes first; if it throws, the lists stay unchanged and the
                // error goes to HandleApplicationException.
                workspaceService.DeleteWorkspace(workspaceToRemove.ConfigurationItem);

                Workspaces.Remove(workspaceToRemove);
                // AddRecentItem keeps at most one entry per ID, so removing the first match clears
                // the workspace from the recent list.
                if (RecentItems.Any(r => workspaceToRemove.ConfigurationItem.ID == r.ConfigurationItem.ID))
                {
                    RecentItems.Remove(RecentItems.First(r => workspaceToRemove.ConfigurationItem.ID == r.ConfigurationItem.ID));
                    OnPropertyChanged("RecentItems");
                    OnPropertyChanged("NoRecentItems");
                }

                OnPropertyChanged("Workspaces");
                OnPropertyChanged("NoWorkspaces");
            }
            catch (Exception ex)
            {
                ex.HandleApplicationException();
            }
        }

        /// <summary>
        /// opens an item (default workspace, command line workspace, selected item)
        /// </summary>
        /// <param name="configurationItem">workspace configuration item</param>
        private void OpenItem(ConfigurationItem configurationItem)
        {
            // If no configuration can be built, the error is handled here and no navigation
            // happens.
            try
            {
                WorkspaceConfiguration workspaceConfiguration = workspaceService.CreateWorkspaceConfiguration(configurationItem);
                OpenItem(workspaceConfiguration);
            }
            catch (Exception ex)
            {
                ex.HandleApplicationException();
            }
        }

        private void OpenItem(WorkspaceConfiguration workspaceConfiguration)
        {
            // Drops a request that arrives while another one is still being issued.
            if (!IsOpeningItem)
            {
                IsOpeningItem = true;
                try
                {
                    NavigationParameters parameters = new NavigationParameters();
                    parameters.Add("AppConfiguration", workspaceConfiguration);
                    // Cleared so that IsActive does not reopen the default workspace on a later
                    // activation.
                    DefaultWorkspaceConfiguration = null;

                    // ApplicationView gets the configuration under the "AppConfiguration"
                    // parameter key.
                    regionManager.RequestNavigate("MainRegion", new Uri("ApplicationView", UriKind.Relative), parameters);
                }
                catch (Exception ex)
                {
                    ex.HandleApplicationException();
                }
                finally
                {
                    IsOpeningItem = false;
                }
            }
        }

        /// <summary>
        /// Adds workspaces one at a time on the UI thread, offers each to the recent list, and adds
        /// a batch entry when the batch manager holds documents for its ID.
        /// </summary>
        private async Task LoadWorkspaces()
        {
            try
            {
                var workspaces = await configurationService.GetConfigurationItemsAsync(ConfigurationType.Workspace);
                foreach (var item in workspaces)
                {
                    OpenItemViewModel vm = new OpenItemViewModel(item);
                    Application.Current.Dispatcher.Invoke(new Action(() => { Workspaces.Add(vm); }));
                    AddRecentItem(vm);

                    if (batchManager.HasDocuments(item.ID))
                        AddBatchItem(item);
                }

                // Notifications are raised once after the loop, covering all three lists this
                // method may have changed.
                OnPropertyChanged("Workspaces");
                OnPropertyChanged("NoWorkspaces");
                OnPropertyChanged("RecentItems");
                OnPropertyChanged("NoRecentItems");
                OnPropertyChanged("Batches");
                OnPropertyChanged("NoBatches");
                OnPropertyChanged("HasBatchDocuments");
            }
            catch (Exception ex)
            {
                ex.HandleApplicationException();
            }
        }

        private void StartPageOpenViewModel_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // Only the four selection properties can change whether OpenSelectedItemCommand may
            // run.
            if (e.PropertyName == "SelectedRecentItem" ||
                e.PropertyName == "SelectedSession" ||
                e.PropertyName == "SelectedWorkspace" ||
                e.PropertyName == "SelectedBatch")
            {
                OpenSelectedItemCommand.RaiseCanExecuteChanged();
            }
        }

        /// <summary>
        /// Builds the full session list off the UI thread and then swaps it into Sessions with one
        /// ReplaceItems call. The timer and the server-change handler also call this, so it
        /// replaces the list entirely, while recent items and batches are only added or updated.
        /// </summary>
        private async Task LoadSessions()
        {
            try
            {
                List<OpenItemViewModel> sessions = new List<OpenItemViewModel>();
                var sessionItems = await configurationService.GetConfigurationItemsAsync(ConfigurationType.Session);

                foreach (var sessionItem in sessionItems)
                {
                    OpenItemViewModel vm = new OpenItemViewModel(sessionItem);
                    sessions.Add(vm);
                    AddRecentItem(vm);

                    if (batchManager.HasDocuments(sessionItem.ID))
                        AddBatchItem(sessionItem);
                }

                // string.CompareTo uses the current culture, so the session order follows culture
                // rules for names.
                sessions.Sort((OpenItemViewModel item1, OpenItemViewModel item2) => { return item1.Name.CompareTo(item2.Name); });

                // The constructor always creates Sessions, so in practice the dispatcher branch
                // runs.
                if (Sessions == null)
                    Sessions = new ObservableCollectionEx<OpenItemViewModel>(sessions);
                else
                    Application.Current.Dispatcher.Invoke(new Action(() => { this.Sessions.ReplaceItems(sessions); }));

                OnPropertyChanged("Sessions");
                OnPropertyChanged("NoSessions");
                OnPropertyChanged("RecentItems");
                OnPropertyChanged("NoRecentItems");
                OnPropertyChanged("Batches");
                OnPropertyChanged("NoBatches");
                OnPropertyChanged("HasBatchDocuments");
            }
            catch (Exception ex)
            {
                ex.HandleApplicationException();
            }
        }

        /// <summary>
        /// Every batch configuration gets a batch entry; AddRecentItem ignores items of
        /// ConfigurationType.Batch, so it adds nothing for those.
        /// </summary>
        private async Task LoadBatches()
        {
            try
            {
                var batches = await configurationService.GetConfigurationItemsAsync(ConfigurationType.Batch);
                foreach (var item in batches)
                {
                    OpenItemViewModel vm = new OpenItemViewModel(item);
                    AddRecentItem(vm);
                    AddBatchItem(item);
                }

                OnPropertyChanged("Batches");
                OnPropertyChanged("NoBatches");
                OnPropertyChanged("HasBatchDocuments");
                OnPropertyChanged("RecentItems");
                OnPropertyChanged("NoRecentItems");
            }
            catch (Exception ex)
            {
                ex.HandleApplicationException();
            }
        }

        private void LoadOrphanedBatches()
        {
            try
            {
                // if batches is less than documents, there is an orphaned batch
                IEnumerable<Batch> allBatches = batchManager.GetBatches();
                // More batches in the batch manager than entries in Batches means some batch has
                // no listed configuration, for example 3 batches against 2 entries; when the
                // counts are equal the scan is skipped.
                if (allBatches.Count() > Batches.Count)
                {
                    foreach (Batch batch in allBatches)
                    {
                        // An orphan is a batch whose configuration ID was never recorded by
                        // AddBatchItem and that still holds documents.
                        if (!usedBatchConfigIDs.Contains(batch.ApplicationConfigurationID) && batchManager.HasDocuments(batch.ApplicationConfigurationID))
                        {
                            // A temporary workspace configuration is created and saved for the
                            // orphan so it has an entry to open.
                            WorkspaceConfiguration orphanedConfig = workspaceService.CreateTemporaryWorkspaceConfiguration(batch.ApplicationConfigurationID);
                            workspaceService.SaveWorkspaceConfiguration(orphanedConfig, true);

                            // Passing the batch's own ID makes usedBatchConfigIDs record that ID
                            // and not the ID of the temporary configuration.
                            AddBatchItem(orphanedConfig.Configuration, batch.ApplicationConfigurationID);
                        }
                    }
                }

                OnPropertyChanged("Workspaces");
                OnPropertyChanged("NoWorkspaces");
                OnPropertyChanged("RecentItems");
                OnPropertyChanged("NoRecentItems");
                OnPropertyChanged("Batches");
                OnPropertyChanged("NoBatches");
                OnPropertyChanged("HasBatchDocuments");
            }
            catch (Exception ex)
            {
                ex.HandleApplicationException();
            }
        }

        /// <summary>
        /// Add-or-update keyed by ConfigurationItem.ID. New entries take their date from the latest
        /// batch creation, converted to local time, and their document count; existing entries are
        /// recounted, removed at zero or adjusted by the difference.
        /// </summary>
        private void AddBatchItem(ConfigurationItem item, string appConfigId = null)
        {
            var batch = Batches.FirstOrDefault(b => b != null && b.ConfigurationItem.ID == item.ID);
            if (batch == null)
            {
                OpenItemViewModel vm = new OpenItemViewModel(item);
                vm.LastAccessDate = batchManager.GetLatestBatchCreationDate(item.ID).ToLocalTime();
                vm.BatchDocumentCount = documentService.GetDocumentCount(item.ID);
                // appConfigId, when given, is the ID recorded for the orphan check; otherwise the
                // item's own ID is recorded.
                usedBatchConfigIDs.Add(string.IsNullOrEmpty(appConfigId) ? item.ID : appConfigId);

                Application.Current.Dispatcher.Invoke(new Action(() => 
                {
                    // The total grows only while it is at most 100; with 98 plus 10 it reaches
                    // 108, after which new entries no longer add to it, though they are still
                    // listed.
                    if (batchDocumentCount <= 100)
                    {
                        batchDocumentCount += vm.BatchDocumentCount;
                        OnPropertyChanged("BatchDocumentCount");
                    }

                    Batches.Add(vm);
                }));
            }
            else
            {               

                // Existing entry: the fresh count decides between removal and an in-place update.
                int documentCount = documentService.GetDocumentCount(item.ID);
                if (documentCount == 0)
                {
                    // Subtracts on the calling thread, before the removal is dispatched to the UI
                    // thread.
                    batchDocumentCount -= batch.BatchDocumentCount;

                    Application.Current.Dispatcher.Invoke(new Action(() => 
                    {
                        Batches.Remove(batch);
                        OnPropertyChanged("Batches");
                        OnPropertyChanged("NoBatches");
                        OnPropertyChanged("BatchDocumentCount");
                    }));
                }
                else if (batch.BatchDocumentCount != documentCount)
                {
                    Application.Current.Dispatcher.Invoke(new Action(() => 
                    {
                        // Applies the difference; for example, an entry going from 5 to 8
                        // documents raises the total by 3.
                        batchDocumentCount -= batch.BatchDocumentCount;
                        batchDocumentCount += documentCount;
                        batch.BatchDocumentCount = documentCount;
                        OnPropertyChanged("BatchDocumentCount");
                    }));
                }
            }
        }

        /// <summary>
        /// Only items with a LastAccessDate that are not of the Batch type qualify. A new ID is
        /// appended, and a known ID is replaced in place only when the new access date is later.
        /// Returns true when RecentItems changed.
        /// </summary>
        private bool AddRecentItem(OpenItemViewModel item)
        {
            if (item.LastAccessDate.HasValue && item.ConfigurationItem.ConfigurationType != ConfigurationType.Batch)
            {
                var recent = RecentItems.FirstOrDefault(i => item.ConfigurationItem.ID == i.ConfigurationItem.ID);
                if (recent == null)
                {
                    Application.Current.Dispatcher.Invoke(new Action(() =>
                    {
                        RecentItems.Add(item);
                        if (selectedIndex == -1)
                        {
                            // Setting SelectedIndex also navigates the sub-content region, so the
                            // first recent item opens the Recent tab.
                            SelectedIndex = 0;
                        }
                    }));
                    return true;
                }
                else
                {
                    if (item.LastAccessDate.Value > recent.LastAccessDate.Value)
                    {
                        Application.Current.Dispatcher.Invoke(new Action(() =>
                        {
                            int index = RecentItems.IndexOf(recent);
                            RecentItems.UpdateItem(index, item);
                        }));
                        return true;
                    }
                }
            }

            return false;
        }

        /// <summary>
        /// Navigate to the specified page
        /// </summary>
        /// <param name="page"></param>
        private void NavigateToContent(string page)
        {
            try
            {
                // Shows the named view in the start page's sub-content region; navigation errors
                // are handled and not rethrown.
                regionManager.RequestNavigate("StartOpenSubContentRegion", new Uri(page, UriKind.Relative));
            }
            catch (Exception ex)
            {
                ex.HandleApplicationException();
            }
        }

        /// <summary>
        /// System.Timers.Timer raises Elapsed on a thread-pool thread, so waiting on Result here
        /// does not block the UI; a reload is queued only when sessions have changed.
        /// </summary>
        private void refreshSessionsTimer_Tick(object sender, EventArgs e)
        {
            try
            {
                if (configurationService.IsSessionsModified().Result)
                    Task.Run(() => LoadSessions());
            }
            finally
            {
                // Restarting in finally keeps polling going even when the check throws.
                refreshSessionsTimer.Start();
            }
        }

        /// <summary>
        /// Reloads the session list once the server changes; LoadSessions handles its own errors,
        /// so the catch here covers only the notifications.
        /// </summary>
        private async void OnQuickFieldsServerChanged(string qfServer)
        {
            try
            {
                await LoadSessions();
                OnPropertyChanged("Sessions");
                OnPropertyChanged("NoSessions");
            }
            catch (Exception ex)
            {
                ex.HandleApplicationException();
            }
        }

        private void OpenApplicationConfiguration(OpenApplicationConfigurationEventArgs obj)
        {
            try
            {
                var newConfig = obj.NewConfiguration.Configuration;
                // The opened configuration is stamped with the current UTC time, so AddRecentItem
                // adds it or updates it as the newest access.
                OpenItemViewModel newModel = new OpenItemViewModel(newConfig, DateTime.UtcNow);
                AddRecentItem(newModel);

                // The same view model instance is added to the workspace list when it is a
                // workspace whose ID is not yet listed.
                if (newConfig.ConfigurationType == ConfigurationType.Workspace &&
                    !Workspaces.Any(w => w.ConfigurationItem.ID == newConfig.ID))
                {
                    Application.Current.Dispatcher.Invoke(new Action(() =>
                    {
                        Workspaces.Add(newModel);
                        OnPropertyChanged("Workspaces");
                        OnPropertyChanged("NoWorkspaces");
                    }));
                }
            }
            catch (Exception ex)
            {
                ex.HandleApplicationException();
            }
        }

        private void OnCloseApplication(WorkspaceConfiguration config)
        {
            try
            {
                // After a configuration closes, its batch entry is refreshed when it has documents
                // or is already listed, so a count that dropped to zero removes the entry.
                if (batchManager.HasDocuments(config.Configuration.ID) ||
                    Batches.Any(b => b != null && b.ConfigurationItem.ID == config.Configuration.ID))
                    AddBatchItem(config.Configuration);
            }
            catch (Exception ex)
            {
                ex.HandleApplicationException();
            }
        }
    }
}
