using System;
using Microsoft.Practices.Prism.Commands;
using Microsoft.Practices.Prism.Interactivity.InteractionRequest;
using Microsoft.Practices.Prism.PubSubEvents;
using Obnevio.QuickFields.ExceptionHandling;
using Obnevio.QuickFields.Interfaces;
using Obnevio.QuickFields.ScanningModule.Dialogs.LFCE.ViewModels;
using Obnevio.QuickFields.ScanningModule.Notifications;

namespace Obnevio.QuickFields.ScanningModule.ViewModels
{
    /// <summary>
    /// The repository capture engine's toolbar: its settings button raises the settings dialog
    /// (ShowLFCESettingsRequest) on the engine's properties and writes them back when it is confirmed.
    /// The engine keeps its password only in its own encoded form, so the dialog does not show it.
    /// </summary>
    public class LfCaptureViewModel : ScanEngineBaseViewModel
    {
        private readonly IEventAggregator eventAggregator;
        private readonly IDocumentRepositoryService repositoryService;
        private readonly IFieldsService fieldsService;
        private readonly ITagsService tagsService;
        private readonly IBriviZoManager connectionManager;
        private readonly IFolderBrowserService folderBrowserService;

        public LfCaptureViewModel(IScanningService scanningService, ScannerViewModel scannerViewModel, IEventAggregator eventAggregator,
            IDocumentRepositoryService repositoryService, IFieldsService fieldsService, ITagsService tagsService,
            IBriviZoManager connectionManager, IFolderBrowserService folderBrowserService)
            : base(scanningService, scannerViewModel)
        {
            this.eventAggregator = eventAggregator;
            this.repositoryService = repositoryService;
            this.fieldsService = fieldsService;
            this.tagsService = tagsService;
            this.connectionManager = connectionManager;
            this.folderBrowserService = folderBrowserService;
            ShowLFCESettingsRequest = new InteractionRequest<ShowLFCESettingsNotification>();
            ShowSettingsCommand = new DelegateCommand(ShowSettings);
        }

        public InteractionRequest<ShowLFCESettingsNotification> ShowLFCESettingsRequest { get; private set; }

        private void ShowSettings()
        {
            try
            {
                var notification = new ShowLFCESettingsNotification(eventAggregator, repositoryService, fieldsService, tagsService, connectionManager, folderBrowserService);
                LFCESettings settings = notification.Settings;
                settings.Server = GetEngineProperty("SERVER") as string;
                settings.Repository = GetEngineProperty("DATABASE") as string;
                settings.UserName = GetEngineProperty("USERNAME") as string;
                settings.UseSSL = Convert.ToBoolean(GetEngineProperty("USESSL"));
                settings.SaveLogin = Convert.ToBoolean(GetEngineProperty("SAVELOGIN"));
                settings.UseCloud = Convert.ToBoolean(GetEngineProperty("USECLOUD"));
                settings.UseLFDS = Convert.ToBoolean(GetEngineProperty("USELFDS"));
                settings.SamlToken = GetEngineProperty("SAMLTOKEN") as string;
                settings.SessionKey = GetEngineProperty("SESSIONKEY") as string;
                settings.BasicFieldsXml = GetEngineProperty("FIELDSXML") as string ?? string.Empty;
                settings.BasicTagsXml = GetEngineProperty("TAGSXML") as string ?? string.Empty;
                settings.PostProcessingXML = GetEngineProperty("POSTPROCESSINGXML") as string ?? string.Empty;
                ShowLFCESettingsRequest.Raise(notification, shown =>
                {
                    if (shown.Confirmed)
                    {
                        SetEngineProperty("SERVER", settings.Server);
                        SetEngineProperty("DATABASE", settings.Repository);
                        SetEngineProperty("USERNAME", settings.UserName);
                        SetEngineProperty("USESSL", settings.UseSSL);
                        SetEngineProperty("SAVELOGIN", settings.SaveLogin);
                        SetEngineProperty("USECLOUD", settings.UseCloud);
                        SetEngineProperty("USELFDS", settings.UseLFDS);
                        SetEngineProperty("SAMLTOKEN", settings.SamlToken);
                        SetEngineProperty("SESSIONKEY", settings.SessionKey);
                        SetEngineProperty("FIELDSXML", settings.BasicFieldsXml);
                        SetEngineProperty("TAGSXML", settings.BasicTagsXml);
                        SetEngineProperty("POSTPROCESSINGXML", settings.PostProcessingXML);
                    }
                });
            }
            catch (Exception ex)
            {
                ex.HandleApplicationException();
            }
        }
    }
}
