using Microsoft.Practices.Prism.Mvvm;
using Microsoft.Practices.Prism.PubSubEvents;
using Obnevio.QuickFields.Interfaces;
using Obnevio.QuickFields.ScanningModule.Notifications;

namespace Obnevio.QuickFields.ScanningModule.Dialogs.LFCE.ViewModels
{
    /// <summary>
    /// A page of the repository capture settings dialog: its title and description in the page list,
    /// the settings it edits (shared by all pages) and the services of the notification that opened
    /// the dialog. ApplySettings writes the page's state into the settings when the dialog is accepted.
    /// </summary>
    public abstract class TabItemViewModelBase : BindableBase
    {
        private string connectionID;

        protected TabItemViewModelBase(string title, string description, ShowLFCESettingsNotification notification)
        {
            Title = title;
            Description = description;
            Integration = notification;
            // Each page (and the action groups the post-processing page makes) works on the
            // connection the connection page last made.
            EventAggregator.GetEvent<SetConnectionEvent>().Subscribe(id => ConnectionID = id);
        }

        public string Title { get; private set; }

        public string Description { get; private set; }

        /// <summary>
        /// The notification the dialog was opened with: its services and the settings.
        /// </summary>
        protected ShowLFCESettingsNotification Integration { get; private set; }

        public LFCESettings Settings
        {
            get { return Integration.Settings; }
        }

        /// <summary>
        /// The repository connection the page works on (set once the connection page connected).
        /// </summary>
        public string ConnectionID
        {
            get { return connectionID; }
            set { SetProperty(ref connectionID, value); }
        }

        protected IEventAggregator EventAggregator
        {
            get { return Integration.EventAggregator; }
        }

        protected IFieldsService FieldService
        {
            get { return Integration.FieldService; }
        }

        protected ITagsService TagService
        {
            get { return Integration.TagService; }
        }

        protected IFolderBrowserService FolderBrowserService
        {
            get { return Integration.FolderBrowserService; }
        }

        protected IDocumentRepositoryService DocumentRepositoryService
        {
            get { return Integration.DocumentRepositoryService; }
        }

        internal abstract void ApplySettings();
    }
}
