using Obnevio.QuickFields.Commands;
using Obnevio.QuickFields.Configuration;
using Obnevio.QuickFields.Events;
using Obnevio.QuickFields.ExceptionHandling;
using Obnevio.QuickFields.Interfaces;
using Microsoft.Practices.Prism.Commands;
using Microsoft.Practices.Prism.PubSubEvents;
using Microsoft.Practices.Prism.Mvvm;

using Microsoft.Practices.Prism.Regions;
using System;

namespace Obnevio.QuickFields.Scanning.ViewModels
{
    public class StartPageViewModel : BindableBase
    {
        #region Member Variables
        readonly IRegionManager regionManager;
        readonly ShellViewModel shellModel;
        readonly IOptionsService optionsService;
        /// <summary>
        /// Highest start subpage index, which maps to AboutPage in GotoPageContent.
        /// </summary>
        private const int ClosePageIndex = 4;
        int selectedPage;
        bool isOpen;
        #endregion

        /// <summary> 
        /// Constructor
        /// </summary>
        /// <param name="regionManager">IRegionManager instance</param>
        /// <param name="eventAggregator">IEventAggregator instance</param>
        /// <param name="optionsService">IOptionsService instance</param>
        /// <param name="shell">ShellViewModel instance</param>
        public StartPageViewModel(IRegionManager regionManager, IEventAggregator eventAggregator, IOptionsService optionsService, ShellViewModel shell)
        {
            this.regionManager = regionManager;
            this.optionsService = optionsService;

            shellModel = shell;
            if (string.IsNullOrEmpty(this.optionsService.GetOption<string>("QuickFieldsServer", "ServerAddress")))
            {//start 'Account page' because we do not have QuickFields server info.
                // 4 - 1 = 3 selects AccountPage. This assignment goes through the property setter
                // so navigation happens right away; the field alone would not navigate.
                SelectedPage = ClosePageIndex - 1;
            }
            else
            {//start 'Open page'
                // This goes through the property setter, so navigation to OpenPage happens here.
                SelectedPage = 1;
            }

            // Returning to the application view is only allowed while the start page is open.
            ToggleStartPageCommand = new DelegateCommand(GotoApplicationView, () => IsOpen);
            CloseCommand = new DelegateCommand(OnClose);
            // Registering with the global composite command lets shell-level toggle triggers reach
            // this instance.
            GlobalCommands.ToggleStartPageCommand.RegisterCommand(ToggleStartPageCommand);

            //open the start page whenever we get a request to open app configuration
            eventAggregator.GetEvent<OpenApplicationConfigurationEvent>().Subscribe(OnOpenAppConfig);
        }

        /// <summary>
        /// Gets a command that when executed toggles the visibility of the start page
        /// </summary>
        public DelegateCommand ToggleStartPageCommand { get; private set; }

        /// <summary>
        /// Gets a command that when executed turn off the visibility of the start page
        /// </summary>
        public DelegateCommand CloseCommand { get; private set; }

        /// <summary>
        /// Gets or sets whether the start page is open or not
        /// </summary>
        public bool IsOpen
        {
            get { return isOpen; }
            private set
            {
                SetProperty(ref isOpen, value);
                // The toggle command's can-execute reads IsOpen, so bound controls must be told to
                // re-query whenever it changes.
                ToggleStartPageCommand.RaiseCanExecuteChanged();
            }
        }

        public ConfigurationItem ConfigurationItem { get; set; }

        public int SelectedPage
        {
            set
            {
                selectedPage = value;
                GotoPageContent(value);
            }
            get { return selectedPage; }
        }

        #region private methods

        private void GotoPageContent(int pageIndex)
        {
            try
            {
                string pageName = string.Empty;

                // Index 2, negative or out-of-range values map to no page and leave the region
                // unchanged.
                switch (pageIndex)
                {
                    case 0: pageName = "NewPage"; break;
                    case 1: pageName = "OpenPage"; break;
                    case 3: pageName = "AccountPage"; break;
                    case 4: pageName = "AboutPage"; break;
                }

                if (!string.IsNullOrEmpty(pageName))
                {
                    regionManager.RequestNavigate("StartContentRegion", new Uri(pageName, UriKind.Relative));
                }
            }
            catch (Exception ex)
            {
                // Navigation errors are reported here rather than propagated to the binding that
                // set SelectedPage.
                ex.HandleApplicationException();
            }
        }

        private void GotoApplicationView()
        {
            try
            {
                regionManager.RequestNavigate("MainRegion", new Uri("ApplicationView", UriKind.Relative));
            }
            catch (Exception ex)
            {
                ex.HandleApplicationException();
            }
        }

        private void OnClose()
        {
            try
            {
                // Any failure while exiting is swallowed, so Close never throws to the view.
                shellModel.ExitApplication(false);
            }
            catch
            {
            }
        }

        private void OnOpenAppConfig(object obj)
        {
            // This only opens the page, never closes it, so repeated configuration requests keep
            // it open.
            if (IsOpen == false)
            {
                IsOpen = true;
                OnPropertyChanged(nameof(IsOpen));
            }

            try
            {
                // If there is request for opening app configuration, navigate to the document thumbnail view.
                regionManager.RequestNavigate("CenterRegion", new Uri("DocumentsThumbnailView", UriKind.Relative));
            }
            catch (Exception ex)
            {
                ex.HandleApplicationException();
            }
        }
        #endregion
    }
}
