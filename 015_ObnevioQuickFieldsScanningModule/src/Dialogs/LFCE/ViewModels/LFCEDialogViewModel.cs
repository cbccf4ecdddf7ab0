/*
 * The interaction request sets FinishInteraction and Notification, and the Notification setter
 * builds five pages over that one notification. The pages all edit the same settings object. OK
 * has the pages write in list order, marks the notification confirmed and closes the dialog.
 * Cancel marks it unconfirmed and closes.
 */
using System;
using System.Collections.ObjectModel;
using Microsoft.Practices.Prism.Commands;
using Microsoft.Practices.Prism.Interactivity.InteractionRequest;
using Microsoft.Practices.Prism.Mvvm;
using Obnevio.QuickFields.ExceptionHandling;
using Obnevio.QuickFields.ScanningModule.Notifications;

namespace Obnevio.QuickFields.ScanningModule.Dialogs.LFCE.ViewModels
{
    /// <summary>
    /// The repository capture settings dialog: its pages (connection, retrieval, document content,
    /// post-processing, limits) over the settings of the notification it was opened with. OK has
    /// every page write its state into the settings and confirms the notification.
    /// </summary>
    public class LFCEDialogViewModel : BindableBase, IInteractionRequestAware
    {
        private ShowLFCESettingsNotification notification;
        private TabItemViewModelBase selectedTab;

        public LFCEDialogViewModel()
        {
            Tabs = new ObservableCollection<TabItemViewModelBase>();
            OkCommand = new DelegateCommand(OnOk);
            CancelCommand = new DelegateCommand(OnCancel);
        }

        public ObservableCollection<TabItemViewModelBase> Tabs { get; private set; }

        public TabItemViewModelBase SelectedTab
        {
            get { return selectedTab; }
            set { SetProperty(ref selectedTab, value); }
        }

        public DelegateCommand OkCommand { get; private set; }

        public DelegateCommand CancelCommand { get; private set; }

        public Action FinishInteraction { get; set; }

        /// <summary>
        /// Setting the notification builds the pages over its settings.
        /// </summary>
        public INotification Notification
        {
            get { return notification; }
            set
            {
                // The cast throws for any other notification type; null leaves the page list
                // empty.
                notification = (ShowLFCESettingsNotification)value;
                // Clearing first means a reused dialog gets new pages over the new settings
                // instead of adding to the old ones.
                Tabs.Clear();
                if (notification != null)
                {
                    Tabs.Add(new ConnectionViewModel(notification));
                    Tabs.Add(new RetrievalViewModel(notification));
                    Tabs.Add(new DocumentContentViewModel(notification));
                    Tabs.Add(new PostProcessingViewModel(notification));
                    Tabs.Add(new RetrievalLimitsViewModel(notification));
                    SelectedTab = Tabs[0];
                }
                // Raised by hand because the field is assigned directly rather than through
                // SetProperty.
                OnPropertyChanged(nameof(Notification));
            }
        }

        private void OnOk()
        {
            try
            {
                // Pages write in list order. If one throws, the earlier pages' changes are already
                // in the shared settings, Confirmed is not set and FinishInteraction is not
                // reached, so the dialog stays open.
                foreach (TabItemViewModelBase tab in Tabs)
                {
                    tab.ApplySettings();
                }
                notification.Confirmed = true;
                FinishInteraction?.Invoke();
            }
            catch (Exception ex)
            {
                ex.HandleApplicationException();
            }
        }

        private void OnCancel()
        {
            // Cancel also works with no notification set, and still closes the dialog.
            if (notification != null)
            {
                notification.Confirmed = false;
            }
            FinishInteraction?.Invoke();
        }
    }
}
