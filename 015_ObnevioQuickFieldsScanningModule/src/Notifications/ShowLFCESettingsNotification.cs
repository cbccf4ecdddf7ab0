/*
 * Carries six services and a new LFCESettings object inside a Prism Confirmation, so the code that
 * handles the interaction request gets everything it needs from one object. Only the constructor
 * assigns the services, and Settings has no setter.
 */
using Obnevio.QuickFields.Interfaces;
using Obnevio.QuickFields.ScanningModule.Dialogs.LFCE.ViewModels;
using Microsoft.Practices.Prism.Interactivity.InteractionRequest;
using Microsoft.Practices.Prism.PubSubEvents;

namespace Obnevio.QuickFields.ScanningModule.Notifications
{
    public class ShowLFCESettingsNotification : Confirmation
    {
        /// <summary>
        /// The setters are private, so these references are fixed once the constructor finishes.
        /// </summary>
        public IEventAggregator EventAggregator { get; private set; }
        public IBriviZoManager ConnectionManager { get; private set; }
        public IDocumentRepositoryService DocumentRepositoryService { get; private set; }
        public IFolderBrowserService FolderBrowserService { get; private set; }
        public ITagsService TagService { get; private set; }
        public IFieldsService FieldService { get; private set; }

        /// <summary>
        /// Created with the notification, so every read of Settings returns this same instance.
        /// </summary>
        private LFCESettings settings = new LFCESettings();
        public LFCESettings Settings { get { return settings; } }

        /// <summary>
        /// Each argument is stored as passed, with no null checks, so a null service only causes
        /// trouble when a consumer uses that property.
        /// </summary>
        public ShowLFCESettingsNotification(IEventAggregator eventAggregator,
            IDocumentRepositoryService lfService,
            IFieldsService fieldService,
            ITagsService tagService,
            IBriviZoManager connManager,
            IFolderBrowserService folderBrowserService) : base()
        {
            this.EventAggregator = eventAggregator;
            this.DocumentRepositoryService = lfService;
            this.FieldService = fieldService;
            this.TagService = tagService;
            this.ConnectionManager = connManager;
            this.FolderBrowserService = folderBrowserService;
        }
    }
}
