/*
 * Drives the scan controls and the scan-item drop down for a scanning view that derived classes
 * share. Commands start or stop scanning through the scanning and processing services, with
 * optional confirmation prompts whose "do not show again" choice turns the matching option off.
 * Scanning and processing state arrive through the scanning service's event and aggregator events,
 * and IsScanning combines both. The drop down is rebuilt by UpdateScanItems on a worker task from
 * the current application configuration, a session's document classes, a captured original
 * configuration and a newest-first recent list, then swapped into ScanItems on the UI dispatcher.
 */
using Obnevio.QuickFields.Commands;
using Obnevio.QuickFields.Configuration;
using Obnevio.QuickFields.Connection.Models.Rest;
using Obnevio.QuickFields.Events;
using Obnevio.QuickFields.ExceptionHandling;
using Obnevio.QuickFields.Interfaces;
using Obnevio.QuickFields.Models;
using Obnevio.QuickFields.ViewModels;
using Microsoft.Practices.Prism.Commands;
using Microsoft.Practices.Prism.Interactivity.InteractionRequest;
using Microsoft.Practices.Prism.Mvvm;
using Microsoft.Practices.Prism.PubSubEvents;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Threading;

namespace Obnevio.QuickFields.ScanningModule.ViewModels
{
    /// <summary>
    /// Base class for ScanningViewModel and ScanningRibbonViewModel
    /// </summary>
    public abstract class ScannerViewModelBase : BindableBase
    {
        #region Properties/Fields

        /// <summary>
        /// DelegateCommand that starts the scanning process
        /// </summary>
        public DelegateCommand StartScanningCommand { get; private set; }

        /// <summary>
        /// DelegateCommand that stops the scanning process
        /// </summary>
        public DelegateCommand StopScanningCommand { get; private set; }

        /// <summary>
        /// DelegateCommand that pauses the scanning process
        /// </summary>
        public DelegateCommand PauseScanningCommand { get; private set; }

        /// <summary>
        /// DelegateCommand that resumes the scanning process
        /// </summary>
        public DelegateCommand ResumeScanningCommand { get; private set; }

        /// <summary>
        /// DelegateCommand that starts or stops the scanning process
        /// </summary>
        public DelegateCommand StartStopScanningCommand { get; private set; }

        /// <summary>
        /// The activation command for scan items in the drop down
        /// </summary>
        public DelegateCommand<ScanItemViewModel> ActivateScanItemCommand { get; private set; }

        /// <summary>
        /// Request to show a confirmation prompt to the user when stopping scanning
        /// </summary>
        public InteractionRequest<ConfirmationPromptViewModel> ShowStopScanningRequest { get; private set; }

        /// <summary>
        /// Request to show a confirmation prompt to the user when the configuration has been updated
        /// </summary>
        public InteractionRequest<ConfirmationPromptViewModel> ShowConfigurationUpdatedRequest { get; private set; }

        /// <summary>
        /// Request to show a dialog for choosing document classes
        /// </summary>
        public InteractionRequest<ChooseDocumentClassesViewModel> ShowDocumentClassesDialogRequest { get; private set; }

        /// <summary>
        /// Indicates if scanning is in progress
        /// </summary>
        public bool IsScanning { get { return this.isScanning || !this.isNotProcessing; } set { SetProperty(ref this.isScanning, value); } }

        /// <summary>
        /// Indicates if processing is not currently running
        /// </summary>
        public bool IsNotProcessing { get { return this.isNotProcessing; } set { SetProperty(ref this.isNotProcessing, value); OnPropertyChanged("IsScanning"); } }

        /// <summary>
        /// Indicates if scanning can be resumed in its current state
        /// </summary>
        public bool CanResume { get { return this.canResume; } set { SetProperty(ref this.canResume, value); } }

        /// <summary>
        /// The observable collection of scan items (scan buttons) in the drop down
        /// </summary>
        public ObservableCollectionEx<ScanItemViewModel> ScanItems { get; private set; }

        /// <summary>
        /// The scanning service
        /// </summary>
        protected IScanningService ScanningService { get { return this.scanningService; } }

        /// <summary>
        /// If the manager has paired with a scanning process
        /// </summary>
        public bool CanScan
        {
            // The stored value is also the can-execute condition of the five start, stop, pause,
            // resume and start/stop commands.
            get { return this.canScan; }
            set
            {
                // SetProperty raises PropertyChanged, and ScannerViewModelBase_PropertyChanged
                // reacts to "CanScan" by refreshing all five commands' can-execute state.
                SetProperty(ref this.canScan, value);
            }
        }

        #endregion

        #region Private Fields

        //The scanning service which is retrieved from the unity container
        private readonly IScanningService scanningService;
        //The processing service which is retrived from the unity container
        private readonly IProcessingService processingService;
        //The option service which is retrived from the unity container
        private readonly IOptionsService optionsService;
        //The event aggregator which is retrieved from the unity container
        private readonly IEventAggregator eventAggregator;
        /// <summary>
        /// Supplies the current ApplicationConfiguration, which is read and changed here and
        /// reports whether the saved processing configuration was modified.
        /// </summary>
        private readonly IApplicationManagementService applicationManager;
        /// <summary>
        /// Used to look up sessions and their document classes, and passed to the document class
        /// chooser dialog.
        /// </summary>
        private readonly IProcessConfigurationService processingConfigService;

        //If the manager has paired with a scanning process
        private bool canScan = true;
        //Indicates if scanning is in progress
        private bool isScanning;
        //Indicates if scanning can be resumed in its current state
        private bool canResume;
        //Indicates if processing is not currently running
        private bool isNotProcessing = true;
        //The timer which delays updating the scan items
        private DispatcherTimer delayUpdateScanItems = new DispatcherTimer();
        //The last selected document class configuration item
        private ScanItemViewModel dialogItem;
        //The original configuration item
        private ScanItemViewModel originalConfigItem;

        //The maximum number of document classes to be displayed
        private const int maxDocClasses = 8;
        //The maximum number of recent items to be displayed
        private const int maxRecentItems = 5;

        //A list of recent configuration items
        private List<IEnumerable<ConfigurationItem>> recentConfigItems = new List<IEnumerable<ConfigurationItem>>();

        #endregion

        #region Constructor

        /// <summary>
        /// Creates instance of ScannerViewModelBase
        /// </summary>
        /// <param name="scanService">The scanning service</param>
        /// <param name="processingService">The processing service</param>
        /// <param name="appService">The application service</param>
        /// <param name="optionsService">The options service</param>
        /// <param name="eventAggregator">The event aggregator service</param>
        /// <param name="processingConfigService">The processing configuration service</param>
        public ScannerViewModelBase(IScanningService scanService, IProcessingService processingService, IApplicationManagementService appService, IOptionsService optionsService, IEventAggregator eventAggregator, IProcessConfigurationService processingConfigService)
        {
            this.processingService = processingService;
            this.optionsService = optionsService;
            this.eventAggregator = eventAggregator;
            this.applicationManager = appService;
            this.processingConfigService = processingConfigService;

            // The subscription keeps IsScanning in step with the service's own notifications,
            // independent of which command started or stopped it.
            scanningService = scanService;
            scanningService.IsScanningChanged += ScanningService_IsScanningChanged;

            // These four commands are enabled only while CanScan is true.
            StartScanningCommand = new DelegateCommand(StartScanning, () => { return this.CanScan; });
            StopScanningCommand = new DelegateCommand(StopScanning, () => { return this.CanScan; });
            PauseScanningCommand = new DelegateCommand(PauseScanning, () => { return this.CanScan; });
            ResumeScanningCommand = new DelegateCommand(ResumeScanning, () => { return this.CanScan; });
            // No can-execute condition, so any scan item can be activated; ActivateScanItem itself
            // checks StartScanningCommand before starting.
            ActivateScanItemCommand = new DelegateCommand<ScanItemViewModel>(ActivateScanItem);
            StartStopScanningCommand = new DelegateCommand(() =>
            {
                // IsScanning is also true while processing runs, so this toggle stops rather than
                // starts as long as either is active.
                if (this.IsScanning)
                {
                    StopScanning();
                }
                else
                {
                    StartScanning();
                }
            }, () => { return this.CanScan; });
            // Registering with the shared composite command lets a global start/stop trigger run
            // this instance's toggle.
            GlobalCommands.StartStopScanning.RegisterCommand(StartStopScanningCommand);

            ShowStopScanningRequest = new InteractionRequest<ConfirmationPromptViewModel>();
            ShowConfigurationUpdatedRequest = new InteractionRequest<ConfirmationPromptViewModel>();
            ShowDocumentClassesDialogRequest = new InteractionRequest<ChooseDocumentClassesViewModel>();

            // Processing start and completion flip IsNotProcessing, which feeds into IsScanning.
            this.eventAggregator.GetEvent<ProcessingStartedEvent>().Subscribe(ProcessingStarted);
            this.eventAggregator.GetEvent<ProcessingCompletedEvent>().Subscribe(ProcessingStopped);
            // Opening an application configuration rebuilds the drop down with isOriginal set,
            // capturing the original configuration item.
            this.eventAggregator.GetEvent<OpenApplicationConfigurationEvent>().Subscribe(OnOpenApplicationConfiguration);
            this.eventAggregator.GetEvent<QuickFieldsServerChangedEvent>().Subscribe(OnQuickFieldsServerChanged);

            // Built once and appended as the last entry of every rebuilt list.
            dialogItem = new ScanItemViewModel(ScanItemType.ShowDialog, Resources.ScanItem_ChooseDocumentClasses);

            ScanItems = new ObservableCollectionEx<ScanItemViewModel>();

            // A 500 millisecond delay between activating a scan item and rebuilding the drop down.
            delayUpdateScanItems.Interval = new TimeSpan(0, 0, 0, 0, 500);
            delayUpdateScanItems.Tick += DelayUpdateScanItems_Tick;

            // Listens to its own PropertyChanged so a CanScan change can refresh command state.
            PropertyChanged += ScannerViewModelBase_PropertyChanged;
        }
        #endregion

        #region Private Methods

        /// <summary>
        /// async void, so failures surface only through the two catch blocks here. In both branches
        /// processing is started before scanning.
        /// </summary>
        private async void StartScanning()
        {
            try
            {
                // Asks whether the saved processing configuration differs from the one in use.
                bool hasModifiedConfig = await this.applicationManager.IsProcessingConfigurationModified();

                // The prompt is shown only when the configuration changed and the
                // "ConfirmWhenConfigurationUpdated" option is still on.
                if (hasModifiedConfig && optionsService.GetOption<bool>("Prompts", "ConfirmWhenConfigurationUpdated"))
                {
                    ConfirmationPromptViewModel configVm = new ConfirmationPromptViewModel();
                    configVm.Content = Resources.Prompt_UpdateConfiguration;
                    configVm.Title = Resources.Prompt_ConfigurationModified;
                    configVm.ShowDoNotShowAgainCheckbox = true;

                    // Inside the callback, scanning starts whether or not the user confirmed.
                    // Confirming only decides if the saved configuration is reloaded first.
                    ShowConfigurationUpdatedRequest.Raise(configVm, (modifiedViewModel) =>
                    {
                        if (modifiedViewModel.DoNotShowAgain)
                        {
                            optionsService.SetOption("Prompts", "ConfirmWhenConfigurationUpdated", false);
                        }
                        if (modifiedViewModel.Confirmed)
                        {
                            // reload the saved configuration
                            this.applicationManager.GetCurrentApplicationConfiguration().RefreshConfiguration();
                        }

                        processingService.Start();
                        scanningService.StartScanning();
                    });
                }
                else
                {
                    // With the prompt turned off, a modified configuration is reloaded silently
                    // before starting.
                    if (hasModifiedConfig)
                    {
                        // reload the saved configuration
                        this.applicationManager.GetCurrentApplicationConfiguration().RefreshConfiguration();
                    }

                    processingService.Start();
                    scanningService.StartScanning();
                }
            }
            catch (QuickFieldsException ex)
            {
                ex.HandleScanningException();
            }
            catch (Exception ex)
            {
                ex.HandleScanningException();
            }
        }
        /// <summary>
        /// Processing is paused and scanning stopped before any prompt, so the prompt only decides
        /// what happens to pages already captured.
        /// </summary>
        private void StopScanning()
        {
            try
            {
                processingService.Pause();
                scanningService.StopScanning();

                if (optionsService.GetOption<bool>("Prompts", "ConfirmWhenStoppingScanning"))
                {
                    ConfirmationPromptViewModel viewModel = new ConfirmationPromptViewModel();
                    viewModel.Content = Resources.Prompt_DiscardPagesOnStop;
                    viewModel.Title = Resources.Prompt_StopScanning;
                    viewModel.ShowDoNotShowAgainCheckbox = true;

                    // Confirmed is passed straight to Stop as the discard flag: confirming
                    // discards pages, declining keeps them.
                    ShowStopScanningRequest.Raise(viewModel, (modifiedViewModel) =>
                    {
                        if (modifiedViewModel.DoNotShowAgain)
                        {
                            optionsService.SetOption("Prompts", "ConfirmWhenStoppingScanning", false);
                        }
                        bool discardPages = modifiedViewModel.Confirmed;
                        processingService.Stop(discardPages);
                    });
                }
                else
                {
                    // by default, if pages are processed, it should discard existing pages
                    processingService.Stop(true);
                }
            }
            catch (QuickFieldsException ex)
            {
                ex.HandleScanningException();
            }
        }
        private void ResumeScanning()
        {

        }
        private void PauseScanning()
        {

        }

        /// <summary>
        /// CurrentConfiguration starts scanning only when StartScanningCommand can run. Otherwise
        /// it matches no branch and nothing happens, and the same holds for Header, Category and
        /// Error items.
        /// </summary>
        private void ActivateScanItem(ScanItemViewModel item)
        {
            if (item.Type == ScanItemType.CurrentConfiguration && StartScanningCommand.CanExecute())
            {
                StartScanningCommand.Execute();
            }
            else if (item.Type != ScanItemType.Header
                && (item.Type == ScanItemType.SessionDocumentClass || item.Type == ScanItemType.RecentItem || item.Type == ScanItemType.OriginalConfiguration))
            {
                // update the configuration
                this.applicationManager.GetCurrentApplicationConfiguration().SetProcessConfigurationItems(item.ConfigItems);

                // update the scan items in a bit
                delayUpdateScanItems.Tag = item.Type;
                // The timer's Tag carries the activated item's type to DelayUpdateScanItems_Tick,
                // so an OriginalConfiguration choice re-captures the original item. If another
                // item is activated before the tick, its type overwrites the Tag.
                delayUpdateScanItems.Start();

                // keep track of recent ones
                this.AddConfigurationToRecentList(item.ConfigItems);
            }
            else if (item.Type == ScanItemType.ShowDialog)
            {
                this.ShowDocumentClassDialog();
            }
        }

        /// <summary>
        /// Keeps recentConfigItems newest first and free of duplicates, judged by HasSameContents.
        /// The list isn't trimmed here; UpdateScanItems shows at most maxRecentItems of it.
        /// </summary>
        private void AddConfigurationToRecentList(IEnumerable<ConfigurationItem> configItems)
        {
            foreach (var recent in this.recentConfigItems)
            {
                if (recent.HasSameContents(configItems))
                {
                    // don't add it
                    //  it was already added to the list or is a current item
                    return;
                }
            }

            // add it to the beginning of the recent list
            this.recentConfigItems.Insert(0, configItems);
        }

        /// <summary>
        /// Runs on the dispatcher thread. Stopping first makes the timer fire once per activation.
        /// </summary>
        private void DelayUpdateScanItems_Tick(object sender, EventArgs e)
        {
            this.delayUpdateScanItems.Stop();

            // Tag is always set to a ScanItemType before Start in ActivateScanItem, which is the
            // only caller of Start shown, so the cast holds.
            ScanItemType currentTag = (ScanItemType)this.delayUpdateScanItems.Tag;

            this.delayUpdateScanItems.Tag = null;

            // Emptying the list here leaves the drop down blank until the rebuild on the worker
            // task replaces its contents.
            this.ScanItems.Clear();

            // The rebuild runs off the UI thread because it awaits service calls; UpdateScanItems
            // marshals the final replacement back through the dispatcher.
            Task.Run(async () => { await this.UpdateScanItems(currentTag == ScanItemType.OriginalConfiguration); });
        }

        /// <summary>
        /// Opens the document class chooser, preselecting the current item's name only when the
        /// configuration holds exactly one item.
        /// </summary>
        private void ShowDocumentClassDialog()
        {
            ApplicationConfiguration appConfig = this.applicationManager.GetCurrentApplicationConfiguration();

            ReadOnlyCollection<ConfigurationItem> current = appConfig.GetProcessingConfigurationItems();

            // With zero or several current items the name stays empty, so any confirmed choice
            // whose name isn't empty counts as a change.
            string currentItemName = string.Empty;
            if (current.Count == 1)
            {
                currentItemName = current[0].Name;
            }

            ChooseDocumentClassesViewModel vm = new ChooseDocumentClassesViewModel(this.processingConfigService, currentItemName, true)
            {
                Title = Resources.ChooseDocumentClasses_Title,
                Instructions = Resources.ChooseDocumentClasses_Instructions,
            };
            ShowDocumentClassesDialogRequest.Raise(vm, (result) =>
            {
                // Picking the item that is already current changes nothing and skips the rebuild.
                if (result.Confirmed && result.ConfigurationItem.Name != currentItemName)
                {
                    appConfig.SetProcessConfigurationItems(new ConfigurationItem[] { result.ConfigurationItem });
                    this.AddConfigurationToRecentList(new ConfigurationItem[] { result.ConfigurationItem });

                    this.ScanItems.Clear();

                    Task.Run(async () => { await this.UpdateScanItems(); });
                }
            });
        }

        /// <summary>
        /// The service reports the new state, and the setter raises change notification for
        /// IsScanning.
        /// </summary>
        private void ScanningService_IsScanningChanged(object sender, bool isScanning)
        {
            this.IsScanning = isScanning;
        }
        /// <summary>
        /// Setting IsNotProcessing also raises IsScanning, because the IsScanning getter depends on
        /// it.
        /// </summary>
        private void ProcessingStopped(ProcessingCompletedEventArgs args)
        {
            this.IsNotProcessing = true;
        }
        private void ProcessingStarted(object obj)
        {
            this.IsNotProcessing = false;
        }
        private void OnOpenApplicationConfiguration(object obj)
        {
            Task.Run(async () => { await this.UpdateScanItems(isOriginal: true); });
        }

        /// <summary>
        /// Builds the complete drop-down list locally and publishes it in one ReplaceItems call, so
        /// bound views see one bulk change. When isOriginal is true, the current items are captured
        /// as the original configuration and the "original" category is left out.
        /// </summary>
        private async Task UpdateScanItems(bool isOriginal = false)
        {
            List<ScanItemViewModel> newItems = new List<ScanItemViewModel>();

            ApplicationConfiguration appConfig = this.applicationManager.GetCurrentApplicationConfiguration();

            // Read once and used for the current item, the session check, and the original-item
            // capture.
            var currentItems = appConfig.GetProcessingConfigurationItems();

            newItems.Add(new ScanItemViewModel(ScanItemType.Header, Resources.ScanItem_CurrentConfiguration));
            // Copied into a new list, so the scan item holds its own collection of the
            // configuration items.
            newItems.Add(new ScanItemViewModel(ScanItemType.CurrentConfiguration, new List<ConfigurationItem>(currentItems)));

            newItems.Add(new ScanItemViewModel(ScanItemType.Header, Resources.ScanItem_ChangeConfiguration));

            // Document classes are offered only when the configuration is exactly one session.
            if (currentItems.Count == 1 && currentItems[0].ConfigurationType == ConfigurationType.Session)
            {
                try
                {
                    // Finds the session whose hypermedia link equals the configuration item's
                    // DataLocation; no match adds a "session not found" error item instead.
                    var currentSession = (await this.processingConfigService.GetSessionsAsync()).FirstOrDefault(s => s.Uri.HypermediaLink == currentItems[0].DataLocation);
                    if (currentSession != null)
                    {
                        var sessionDocClasses = await this.processingConfigService.GetSessionDocumentClassesAsync(currentSession);

                        List<ScanItemViewModel> docClassItems = new List<ScanItemViewModel>();

                        // At most maxDocClasses (8) classes get their own item. Reaching a ninth
                        // adds a ShowDialog item with the remaining count. For example, 11 classes
                        // show 8 items plus one reading 11 - 8 = 3. Exactly 8 classes end the loop
                        // with no remainder item.
                        int count = 0;
                        foreach (var item in sessionDocClasses)
                        {
                            if (count < maxDocClasses)
                            {
                                // Each class becomes a single DocumentClass configuration item
                                // that points at the class's hypermedia link, so activating it
                                // replaces the whole configuration with that one class.
                                ConfigurationItem configItem = new ConfigurationItem(item.Name, item.Description, ConfigurationType.DocumentClass, item.Uri.HypermediaLink, item.ModificationDate);

                                docClassItems.Add(new ScanItemViewModel(ScanItemType.SessionDocumentClass, new ConfigurationItem[] { configItem }));

                                count++;
                            }
                            else
                            {
                                // Count() enumerates sessionDocClasses again to total every class,
                                // including those already shown.
                                int remaining = sessionDocClasses.Count() - count;
                                docClassItems.Add(new ScanItemViewModel(ScanItemType.ShowDialog, string.Format(Resources.ScanItem_DocumentClasses_Remaining, remaining)));
                                break;
                            }
                        }

                        if (docClassItems.Count > 0)
                        {
                            // The category is added only if at least one item was made, so an
                            // empty session adds nothing.
                            newItems.Add(new ScanItemViewModel(ScanItemType.Category, Resources.ScanItem_DocumentClasses, subItems: docClassItems));
                        }
                    }
                    else
                    {
                        newItems.Add(new ScanItemViewModel(ScanItemType.Error, Resources.ScanItem_SessionNotFound));
                    }
                }
                catch (Exception ex)
                {
                    newItems.Add(new ScanItemViewModel(ScanItemType.Error, Resources.ScanItem_ErrorGettingDocumentClasses));
                    ex.HandleApplicationException();
                }
            }

            if (isOriginal)
            {
                // Captured for later rebuilds, not shown in this one.
                originalConfigItem = new ScanItemViewModel(ScanItemType.OriginalConfiguration, new List<ConfigurationItem>(currentItems));
            }
            else
            {
                // Shows whichever original item was last captured with isOriginal.
                newItems.Add(new ScanItemViewModel(ScanItemType.Category, Resources.ScanItem_OriginalConfiguration,
                    subItems: new ScanItemViewModel[] { this.originalConfigItem }));
            }

            if (this.recentConfigItems.Count > 0)
            {
                List<ScanItemViewModel> recentItems = new List<ScanItemViewModel>();

                // The limit grows by one for every recent entry skipped, so up to maxRecentItems
                // entries that are not already in the list are shown. For example, with 7 recent
                // entries and entry 0 matching the current configuration, the limit becomes 6 and
                // entries 1 to 5 give 5 items.
                int limit = maxRecentItems;
                for (int i = 0; i < limit && i < this.recentConfigItems.Count; i++)
                {
                    // make sure current config isn't included
                    bool currentConfig = false;
                    IEnumerable<ConfigurationItem> recent = this.recentConfigItems[i];
                    // Compared against every item built so far, which includes the current
                    // configuration item.
                    foreach(var item in newItems)
                    {
                        if (item.ConfigItems.HasSameContents(recent))
                        {
                            currentConfig = true;
                            break;
                        }
                    }

                    if (currentConfig)
                    {
                        limit++;
                        continue;
                    }

                    recentItems.Add(new ScanItemViewModel(ScanItemType.RecentItem, this.recentConfigItems[i]));
                }
                if (recentItems.Count > 0)
                {

                    newItems.Add(new ScanItemViewModel(ScanItemType.Category, Resources.ScanItem_RecentItems, subItems: recentItems));
                }
            }

            // The same dialogItem instance ends every list.
            newItems.Add(this.dialogItem);

            // set the items in bulk
            Application.Current.Dispatcher.Invoke(() =>
            {
                this.ScanItems.ReplaceItems(newItems);
            });
        }

        private void OnQuickFieldsServerChanged(string newServer)
        {
        }

        /// <summary>
        /// Only "CanScan" is handled here, so changes to other properties leave command state
        /// untouched.
        /// </summary>
        private void ScannerViewModelBase_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName == "CanScan")
            {
                // this updates the ribbon tab, it has to be raised manually
                this.StartScanningCommand.RaiseCanExecuteChanged();
                // The start/stop toggle and the pause and resume commands share the CanScan
                // condition, so each needs its own notification.
                this.StopScanningCommand.RaiseCanExecuteChanged();
                this.PauseScanningCommand.RaiseCanExecuteChanged();
                this.ResumeScanningCommand.RaiseCanExecuteChanged();
                this.StartStopScanningCommand.RaiseCanExecuteChanged();
            }
        }

        #endregion
    }
}
