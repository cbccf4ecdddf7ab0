/*
 * Holds the start page state for a new temporary workspace: three capture options, the selected
 * option and a Validated flag. Selecting an option clears the workspace's processing configuration
 * items, sets a matching engine type and navigates the sub-content region to that option's page.
 * The first time the view becomes active with nothing selected, the first option is chosen, which
 * triggers the same steps. OpenWorkspaceCommand hands the workspace to ApplicationView in the main
 * region.
 */
using System;
using System.Collections.Generic;
using System.Windows.Input;
using Obnevio.QuickFields.Configuration;
using Obnevio.QuickFields.Enums;
using Obnevio.QuickFields.ExceptionHandling;
using Obnevio.QuickFields.Interfaces;
using Microsoft.Practices.Prism;
using Microsoft.Practices.Prism.Commands;
using Microsoft.Practices.Prism.Mvvm;
using Microsoft.Practices.Prism.Regions;

namespace Obnevio.QuickFields.Scanning.ViewModels
{
    public class StartPageNewViewModel : BindableBase, IActiveAware
    {
        readonly IRegionManager regionManager;

        readonly IApplicationManagementService appManager;

        public List<StartPageContentItem> Options { get; private set; }

        private StartPageContentItem selectedOption;
        public StartPageContentItem SelectedOption
        {
            get
            {
                return this.selectedOption;
            }
            set
            {
                // The order is: clear the items, set the engine type, navigate, then raise the
                // change notification. Because the items are cleared, a child page's Validate
                // fails until items are added again.
                if (this.selectedOption != value)
                {
                    this.selectedOption = value;
                    this.Workspace.SetProcessConfigurationItems(new List<ConfigurationItem>());
                    this.OnChangeEngine(this.selectedOption);
                    this.NavigateToContent(this.selectedOption.Navigation);
                    base.OnPropertyChanged("SelectedOption");
                }
            }
        }

        public WorkspaceConfiguration Workspace { get; set; }

        private bool validated;
        public bool Validated
        {
            get
            {
                return this.validated;
            }
            set
            {
                base.SetProperty(ref this.validated, value, "Validated");
            }
        }

        public ICommand OpenWorkspaceCommand { get; set; }

        public StartPageNewViewModel(IRegionManager regionManager, IApplicationManagementService appService, IWorkspaceService workspaceService, IScanningService scanningService, StartPageViewModel startPageViewModel)
        {
            this.regionManager = regionManager;
            this.appManager = appService;

            // A single workspace is created per view model, and child pages read and change it
            // through this property.
            this.Workspace = workspaceService.CreateTemporaryWorkspaceConfiguration();
            this.OpenWorkspaceCommand = new DelegateCommand(this.OnOpenWorkspace);

            // Each option's navigation value is both the page name for the region and the key that
            // OnChangeEngine switches on.
            this.Options = new List<StartPageContentItem>();
            this.Options.Add(new StartPageContentItem(Resources.Label_FromComputer, "UniversalCapture", "UniversalCapture"));
            this.Options.Add(new StartPageContentItem(Resources.Label_FromObnevio, "LFCaptureEngine", "LFCaptureEngine"));
            this.Options.Add(new StartPageContentItem(Resources.Label_FromScanner, "Scanner", "Scanner"));
        }

        private bool isActive;

        public bool IsActive
        {
            get { return this.isActive; }
            set
            {
                if (this.isActive != value)
                {
                    this.isActive = value;
                    if (this.IsActiveChanged != null)
                        this.IsActiveChanged(this, null);
                }

                // This runs on every set, not only on a change. The first activation selects
                // Options[0], and its setter then navigates to UniversalCapture.
                if (this.isActive && this.selectedOption == null)
                    this.SelectedOption = Options[0];
            }
        }

        private void OnChangeEngine(StartPageContentItem item)
        {
            try
            {
                // "Scanner" starts as ObnevioScanConnect, and the scanner page overwrites it with
                // the engine the user picks. Any navigation value not listed here maps to Custom.
                switch (item.Navigation)
                {
                    case "UniversalCapture":
                        this.Workspace.Engine.Type = ScannerType.UniversalCapture;
                        break;
                    case "LFCaptureEngine":
                        this.Workspace.Engine.Type = ScannerType.Obnevio_Capture;
                        break;
                    case "Scanner":
                        this.Workspace.Engine.Type = ScannerType.ObnevioScanConnect;
                        break;
                    default:
                        this.Workspace.Engine.Type = ScannerType.Custom;
                        break;
                }
            }
            catch (Exception ex) { ex.HandleApplicationException(); }

        }

        public event EventHandler IsActiveChanged;


        private void OnOpenWorkspace()
        {
            try
            {
                NavigationParameters parameters = new NavigationParameters();
                // The same Workspace instance, not a copy, is passed under the "AppConfiguration"
                // key.
                parameters.Add("AppConfiguration", this.Workspace);
                this.regionManager.RequestNavigate("MainRegion", new Uri("ApplicationView", UriKind.Relative), parameters);
            }
            catch (Exception ex) { ex.HandleApplicationException(); }
        }

        private void NavigateToContent(string page)
        {
            // The page name is used as a relative URI, so it must match a view registered under
            // that name.
            try { this.regionManager.RequestNavigate("StartNewSubContentRegion", new Uri(page, UriKind.Relative)); }
            catch (Exception ex) { ex.HandleApplicationException(); }
        }
    }

}
