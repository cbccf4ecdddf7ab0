using System;
using System.Windows;
using Obnevio.QuickFields.ExceptionHandling;
using Obnevio.QuickFields.Interfaces;
using Microsoft.Practices.Prism.Commands;
using Microsoft.Practices.Prism.Mvvm;
using Microsoft.Practices.Prism.Regions;

namespace Obnevio.QuickFields.ScanningModule.ViewModels
{
    /// <summary>
    /// Base view model for a scan engine view, which registers its settings command with the scanner view model while active.
    /// </summary>
    public abstract class ScanEngineBaseViewModel : BindableBase, INavigationAware, Microsoft.Practices.Prism.IActiveAware
    {
        private readonly ScannerViewModel parentViewModel;
        private readonly IScanningService scanningService;

        private bool isActive;
        private bool isShowSettingsRegistered = false;

        public bool IsActive
        {
            get { return isActive; }
            set
            {
                bool wasActive = isActive;
                isActive = value;
                // Registers the settings command when this view becomes active and unregisters it
                // when inactive. It runs on every assignment, even an unchanged one; the
                // registration flag keeps it from registering twice.
                SettingsRegistrationCheck(!isActive);
                // IsActiveChanged is raised only on a real change, so setting the same value twice
                // leaves listeners alone.
                if (wasActive != value && IsActiveChanged != null)
                {
                    IsActiveChanged(this, null);
                }
            }
        }

        public event EventHandler IsActiveChanged;

        public DelegateCommand ShowSettingsCommand { get; protected set; }

        public ScanEngineBaseViewModel(IScanningService scanningService, ScannerViewModel scannerViewModel)
        {
            this.parentViewModel = scannerViewModel;
            this.scanningService = scanningService;
        }

        /// <summary>
        /// Specifies whether you want to reuse an existing view instance as the navigation target or a new view instance should be created.
        /// </summary>
        /// <param name="navigationContext">The navigation context.</param>
        /// <returns>
        /// 	<see langword="false" /> if you want a new view to be created; otherwise <see langword="true" />.
        /// </returns>
        public bool IsNavigationTarget(NavigationContext navigationContext)
        {
            // Always reuses the existing view instance, so its registration state survives later
            // navigations to it.
            return true;
        }

        /// <summary>
        /// Called when the view is navigated from.
        /// </summary> 
        /// <param name="navigationContext">The navigation context.</param>
        public void OnNavigatedFrom(NavigationContext navigationContext)
        { 
        }

        /// <summary>
        /// Called when the view has become the target for a navigation request.
        /// </summary>
        /// <param name="navigationContext">The navigation context.</param>
        public void OnNavigatedTo(NavigationContext navigationContext)
        {
            OnNavigatedTo();
        }

        /// <summary>
        /// Called when the view becomes the target for navigation.
        /// </summary>
        protected virtual void OnNavigatedTo()
        {
        }

        /// <summary>
        /// Failures from the scanning service go to the scanning exception handler rather than up
        /// to the caller.
        /// </summary>
        protected void SetEngineProperty(string name, Object val)
        {
            try
            {
                scanningService.SetScannerProperty(name, val);
            }
            catch (Exception e)
            {
                e.HandleScanningException();
            }
        }

        protected Object GetEngineProperty(string name)
        {
            try
            {
                return scanningService.GetScannerProperty(name);
            }
            catch (Exception e)
            {
                e.HandleScanningException();
            }
            // Reached only when the service threw, so callers must treat null as a possible
            // result.
            return null;
        }

        /// <summary>
        /// Registers only while ShowSettingsCommand is set; a derived class that assigns it after
        /// activation is registered on the next IsActive assignment. Unregistering uses the flag,
        /// not the command, so it stays balanced with the earlier registration.
        /// </summary>
        private void SettingsRegistrationCheck(bool unregister)
        {
            if (!unregister && !isShowSettingsRegistered && ShowSettingsCommand != null)
            {
                isShowSettingsRegistered = true;
                parentViewModel.ConfigureScanSettingsCommand.RegisterCommand(ShowSettingsCommand);
            }
            else if (unregister && isShowSettingsRegistered)
            {
                isShowSettingsRegistered = false;
                parentViewModel.ConfigureScanSettingsCommand.UnregisterCommand(ShowSettingsCommand);
            }
        }
    }
}
