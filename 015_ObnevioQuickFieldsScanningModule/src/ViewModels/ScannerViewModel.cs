/*
 * Loads the current application configuration's scan engine into the scanning service, once at
 * construction and again each time an application configuration open event arrives on the UI
 * thread. After each load it refreshes whether the setup and advanced settings commands can run,
 * picks a toolbar view for the scanner type, raises change notifications for the button flags and
 * navigates the toolbar region to that view. ConfigureScanSettingsCommand is a composite that scan
 * engine view models join while active, and it is itself registered with the global show scan
 * settings command.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using Obnevio.QuickFields.Events;
using Obnevio.QuickFields.Configuration;
using Obnevio.QuickFields.Commands;
using Obnevio.QuickFields.ExceptionHandling;
using Obnevio.QuickFields.Interfaces;

using Microsoft.Practices.Prism.Commands;
using Microsoft.Practices.Prism.Mvvm;
using Microsoft.Practices.Prism.PubSubEvents;
using Microsoft.Practices.Prism.Regions;

namespace Obnevio.QuickFields.ScanningModule.ViewModels
{
    /// <summary>
    /// View model for the scanner, which shows the toolbar and settings dialogs for the configured scanner type.
    /// </summary>
    public class ScannerViewModel : ScannerViewModelBase
    {
        private readonly ILocalDocumentService documentService;
        private readonly IEventAggregator eventAggregator;
        private readonly IRegionManager regionManager;
        private readonly IApplicationManagementService appManager;

        /// <summary>
        /// Set only by OnLoadConfiguration from the engine type and read by
        /// ShowScannerSpecificToolbar, so it has to be assigned before the toolbar is chosen.
        /// </summary>
        private ScannerType currentScannerType;

        public CompositeCommand ConfigureScanSettingsCommand { get; private set; }

        public DelegateCommand ConfigureAdvancedScanSettingsCommand { get; private set; }

        public DelegateCommand ConfigureScanSetupCommand { get; private set; }

        public bool ShowScanSetup { get; private set; }

        public bool ShowAdvancedSettings { get; private set; }

        /// <summary>
        /// Derived from the two flags, so it needs its own change notification whenever they are
        /// recomputed.
        /// </summary>
        public bool UseAlternateSettingsButton
        {
            get
            {
                return ShowScanSetup || ShowAdvancedSettings;
            }
        }

        /// <summary>
        /// Constructor for the scanner view model, which will subscribe to application configuration open events.
        /// </summary>
        /// <param name="scanningService">The scanning service.</param>
        /// <param name="documentService">The local document service.</param>
        /// <param name="eventAggregator">The event aggregator.</param>
        /// <param name="optionsService">The options service.</param>
        /// <param name="processingService">The processing service.</param>
        /// <param name="regionManager">The region manager.</param>
        /// <param name="appService">The application management service.</param>
        /// <param name="processingConfigService">The process configuration service.</param>
        public ScannerViewModel(IScanningService scanningService,
            ILocalDocumentService documentService,
            IEventAggregator eventAggregator,
            IOptionsService optionsService,
            IProcessingService processingService,
            IRegionManager regionManager,
            IApplicationManagementService appService,
            IProcessConfigurationService processingConfigService) :
            base(scanningService, processingService, appService, optionsService, eventAggregator, processingConfigService)
        {
            this.documentService = documentService;
            this.eventAggregator = eventAggregator;
            this.regionManager = regionManager;
            this.appManager = appService;
            this.IsNotProcessing = true;
            this.ConfigureScanSettingsCommand = new CompositeCommand();
            // The can-execute checks ask the scanning service for its scanner type, so
            // OnLoadConfiguration raises CanExecuteChanged after each load to refresh them.
            this.ConfigureScanSetupCommand = new DelegateCommand(ShowSetupDialog, HasSetupDialog);
            this.ConfigureAdvancedScanSettingsCommand = new DelegateCommand(ShowAdvancedSettingsDialog, HasAdvancedSettingsDialog);
            GlobalCommands.ShowScanSettings.RegisterCommand(this.ConfigureScanSettingsCommand);
            this.eventAggregator.GetEvent<OpenApplicationConfigurationEvent>().Subscribe(OnLoadConfiguration, ThreadOption.UIThread);

            // Loads once immediately instead of waiting for the first event; the argument is not
            // read by OnLoadConfiguration.
            OnLoadConfiguration(null);
        }

        /// <summary>
        /// Advanced settings are offered for TWAIN, WindowsImageAcquisition and ISIS scanners; the
        /// type comes from the service rather than the cached field, and the result is false when
        /// the service is null or the query throws after the error has been handled.
        /// </summary>
        private bool HasAdvancedSettingsDialog()
        {
            try
            {
                if (ScanningService != null)
                {
                    ScannerType currentScannerType = this.ScanningService.GetCurrentScannerType();
                    return (currentScannerType == ScannerType.TWAIN
                        || currentScannerType == ScannerType.WindowsImageAcquisition
                        || currentScannerType == ScannerType.ISIS);
                }
            }
            catch (Exception e)
            {
                e.HandleApplicationException();
            }

            return false;
        }

        /// <summary>
        /// Same check as HasAdvancedSettingsDialog but also accepts Custom scanners, matching the
        /// toolbar where Custom shows setup without advanced settings.
        /// </summary>
        private bool HasSetupDialog()
        {
            try
            {
                if (ScanningService != null)
                {
                    ScannerType currentScannerType = this.ScanningService.GetCurrentScannerType();
                    return (currentScannerType == ScannerType.TWAIN
                        || currentScannerType == ScannerType.WindowsImageAcquisition
                        || currentScannerType == ScannerType.ISIS
                        || currentScannerType == ScannerType.Custom);
                }
            }
            catch (Exception e)
            {
                e.HandleApplicationException();
            }
            return false;
        }

        private void ShowAdvancedSettingsDialog()
        {
            try
            {
                if (ScanningService != null)
                {
                    ScanningService.ShowPhysicalScannerAdvancedSettingsDialog();
                }
            }
            catch (Exception e)
            {
                e.HandleApplicationException();
            }
        }

        private void ShowSetupDialog()
        {
            try
            {
                if (ScanningService != null)
                {
                    ScanningService.ShowPhysicalScannerSetupDialog();
                }
            }
            catch (Exception e)
            {
                e.HandleApplicationException();
            }
        }

        private void OnLoadConfiguration(object obj)
        {
            try
            {
                var appConfig = appManager.GetCurrentApplicationConfiguration();
                // A missing configuration or engine returns early, leaving the previous scanner
                // type, command states and toolbar unchanged.
                if (appConfig == null
                    || appConfig.Engine == null)
                {
                    return;
                }
                this.currentScannerType = appConfig.Engine.Type;
                // If loading throws, the handler below takes the exception and the command refresh
                // and toolbar switch are skipped.
                ScanningService.LoadConfiguration(appConfig.Engine);

                ConfigureScanSetupCommand.RaiseCanExecuteChanged();
                ConfigureAdvancedScanSettingsCommand.RaiseCanExecuteChanged();
                ShowScannerSpecificToolbar();
            }
            catch (Exception ex)
            {
                ex.HandleScanningException();
            }
        }

        private void ShowScannerSpecificToolbar()
        {
            string toolbarViewName = String.Empty;
            // Both flags are reset first so that moving from TWAIN to UniversalCapture clears
            // them; for Custom the outcome is ScannerToolbar with setup shown and advanced
            // settings hidden, which makes UseAlternateSettingsButton true.
            ShowAdvancedSettings = false;
            ShowScanSetup = false;
            switch (currentScannerType)
            {
                case ScannerType.Obnevio_Capture:
                    toolbarViewName = "LfCaptureToolbar";
                    break;
                case ScannerType.UniversalCapture:
                    toolbarViewName = "UniversalCaptureToolbar";
                    break;
                case ScannerType.ISIS:
                case ScannerType.WindowsImageAcquisition:
                case ScannerType.TWAIN:
                case ScannerType.Custom:
                    toolbarViewName = "ScannerToolbar";
                    ShowScanSetup = true;
                    if (currentScannerType != ScannerType.Custom)
                    {
                        ShowAdvancedSettings = true;
                    }
                    break;
                // Any other scanner type falls back to the universal capture toolbar with both
                // flags false.
                default:
                    toolbarViewName = "UniversalCaptureToolbar";
                    break;
            }

            // The flag setters raise no notification, so bindings see the new values only through
            // these explicit calls; the region navigation after them uses the chosen view name as
            // a relative URI.
            base.OnPropertyChanged("ShowAdvancedSettings");
            base.OnPropertyChanged("ShowScanSetup");
            base.OnPropertyChanged("UseAlternateSettingsButton");

            // switch out the toolbar.
            regionManager.RequestNavigate("ScannerSpecificToolbarRegion", new Uri(toolbarViewName, UriKind.Relative));
        }
    }
}
