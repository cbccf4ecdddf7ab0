using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Reflection;
using Microsoft.Practices.Prism.Commands;
using Microsoft.Practices.Prism.Interactivity.InteractionRequest;
using Microsoft.Practices.Prism.PubSubEvents;
using Obnevio.QuickFields.Connection;
using Obnevio.QuickFields.ExceptionHandling;
using Obnevio.QuickFields.Interfaces;
using Obnevio.QuickFields.ScanningModule.Dialogs.LFCE.ViewModels;
using Obnevio.QuickFields.ScanningModule.Notifications;

namespace Obnevio.QuickFields.ScanningModule.ViewModels
{
    /// <summary>
    /// The repository capture engine's toolbar: its settings button raises the settings dialog
    /// (ShowLFCESettingsRequest) on the engine's properties and writes them back when it is confirmed.
    /// Every setting of the dialog is carried both ways under its engine name. The engine keeps its
    /// password only in its own encoded form, so the dialog does not show it.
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

        /// <summary>
        /// Engine names of the settings where the code names them other than the setting's name in
        /// capitals (connection, search folder and template, the PDF import of the folder import
        /// engine, the queue); every other setting keeps that name.
        /// </summary>
        private static readonly Dictionary<string, string> EngineNames = new Dictionary<string, string>
        {
            { "Repository", "DATABASE" }, { "BasicFieldsXml", "FIELDSXML" }, { "BasicTagsXml", "TAGSXML" },
            { "BasicSearchPath", "SEARCHFOLDER" }, { "BasicIncludeSubfolders", "INCLUDESUBFOLDERS" },
            { "BasicRetrievalTemplate", "TEMPLATE" }, { "SearchText", "PROP_ADV_SEACH_COMMAND" },
            { "ImportPDF", "PDFIMPORT" }, { "ImportPDFText", "PDFIMPORTTEXT" }, { "ImportPDFImages", "PDFIMPORTIMAGES" },
            { "FlattenPDF", "PDFFLATTENFIELDS" }, { "ImportPDFAnnotations", "PDFIMPORTANNOTS" },
            { "ImportPDFMonoImages", "PDFIMPORTMONOCHROME" }, { "ImportPDFCustomDPI", "PDFIMAGEDPI" },
            { "ImportPDFUseCustomDPI", "PDFUSECUSTOMDPI" }, { "ImportPDFEDocument", "PDFKEEPEDOC" }, { "QueueLimit", "QUEUESIZE" },
        };

        private static string EngineName(PropertyInfo setting)
        {
            string name;
            return EngineNames.TryGetValue(setting.Name, out name) ? name : setting.Name.ToUpperInvariant();
        }

        private void ShowSettings()
        {
            try
            {
                var notification = new ShowLFCESettingsNotification(eventAggregator, repositoryService, fieldsService, tagsService, connectionManager, folderBrowserService);
                LFCESettings settings = notification.Settings;
                // Every setting but the password, which the engine keeps only in its encoded form.
                PropertyInfo[] engineSettings = typeof(LFCESettings).GetProperties().Where(p => p.Name != "Password").ToArray();
                foreach (PropertyInfo setting in engineSettings)
                {
                    object value = GetEngineProperty(EngineName(setting));
                    if (value != null)
                    {
                        setting.SetValue(settings, Convert.ChangeType(value, setting.PropertyType, CultureInfo.InvariantCulture));
                    }
                }
                ShowLFCESettingsRequest.Raise(notification, shown =>
                {
                    if (shown.Confirmed)
                    {
                        foreach (PropertyInfo setting in engineSettings)
                        {
                            SetEngineProperty(EngineName(setting), setting.GetValue(settings));
                        }
                        // A password typed in is written as the start page writes it; Windows
                        // sign-in (no user) clears it; otherwise the engine keeps its own.
                        if (settings.Password != null || string.IsNullOrEmpty(settings.UserName))
                        {
                            SetEngineProperty("PASSWORD", settings.Password == null ? string.Empty : settings.Password.ConvertSecureStringToString());
                        }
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
