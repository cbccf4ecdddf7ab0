using Microsoft.Practices.Prism.Modularity;
using Microsoft.Practices.Prism.Regions;
using Obnevio.QuickFields.DocumentModule.Services;
using Obnevio.QuickFields.DocumentModule.ViewModels;
using Obnevio.QuickFields.DocumentModule.Views;
using Obnevio.QuickFields.Interfaces;
using Obnevio.QuickFields.Services;
using Unity;
using Unity.Lifetime;

namespace Obnevio.QuickFields.DocumentModule
{
    /// <summary>
    /// The document module: registers the local document store, selection, validation and message
    /// log services and the view models the views share (as singletons; the list view model backs
    /// both the list and the thumbnails and is handed to the single-document view model), registers
    /// the two views the document area navigates to by name, and places the other views in the
    /// shell's regions. The services and the metadata view model are created at once, since they
    /// subscribe to events.
    /// </summary>
    public class DocumentModule : IModule
    {
        /// <summary>The document area of the shell; the module navigates it between the two views below.</summary>
        public const string CenterRegion = "CenterRegion";

        public const string DocumentListRegion = "DocumentListRegion";

        public const string MetadataRegion = "MetadataRegion";

        public const string MessageLogRegion = "MessageLogRegion";

        private readonly IUnityContainer container;
        private readonly IRegionManager regionManager;

        public DocumentModule(IUnityContainer container, IRegionManager regionManager)
        {
            this.container = container;
            this.regionManager = regionManager;
        }

        public void Initialize()
        {
            // What the views and services need that the program's bootstrapper does not register.
            if (!container.IsRegistered<IFieldValidationService>())
            {
                container.RegisterType<IFieldValidationService, FieldValidationService>(new ContainerControlledLifetimeManager());
            }
            if (!container.IsRegistered<IFileDialogService>())
            {
                container.RegisterType<IFileDialogService, FileDialogService>(new ContainerControlledLifetimeManager());
            }

            container.RegisterType<IDocumentSelectionService, DocumentSelectionService>(new ContainerControlledLifetimeManager());
            container.RegisterType<IDocumentValidationService, DocumentValidationService>(new ContainerControlledLifetimeManager());
            container.RegisterType<ILocalDocumentService, LocalDocumentService>(new ContainerControlledLifetimeManager());
            container.RegisterType<IMessageLogService, MessageLogService>(new ContainerControlledLifetimeManager());

            container.RegisterType<DocumentListViewModel>(new ContainerControlledLifetimeManager());
            container.RegisterType<SingleDocumentViewModel>(new ContainerControlledLifetimeManager());
            container.RegisterType<DocumentMetadataViewModel>(new ContainerControlledLifetimeManager());
            container.RegisterType<MessageLogViewModel>(new ContainerControlledLifetimeManager());

            // Navigation targets, resolved by name.
            container.RegisterType<object, SingleDocumentView>("SingleDocumentView", new ContainerControlledLifetimeManager());
            container.RegisterType<object, DocumentThumbnailsView>("DocumentsThumbnailView", new ContainerControlledLifetimeManager());

            container.Resolve<ILocalDocumentService>();
            container.Resolve<IDocumentSelectionService>();
            container.Resolve<IMessageLogService>();
            // Before a workspace can open: it listens for the processing configurations a workspace
            // publishes as it opens (editing unidentified documents follows them).
            container.Resolve<DocumentMetadataViewModel>();

            regionManager.RegisterViewWithRegion(DocumentListRegion, typeof(DocumentListView));
            regionManager.RegisterViewWithRegion(MetadataRegion, typeof(DocumentMetadataView));
            regionManager.RegisterViewWithRegion(MessageLogRegion, typeof(MessageLogView));

            // The parts of the metadata view (their region context is the shared connection info)
            // and of the single-document view (page viewer, text, thumbnails of the current document).
            regionManager.RegisterViewWithRegion("DocumentFieldsRegion", typeof(DocumentFieldsView));
            regionManager.RegisterViewWithRegion("DocumentTagsRegion", typeof(DocumentTagsView));
            regionManager.RegisterViewWithRegion("DocumentPropertiesRegion", typeof(DocumentPropertiesView));
            regionManager.RegisterViewWithRegion("PageRegion", typeof(DocumentViewer));
            regionManager.RegisterViewWithRegion("TextRegion", typeof(TextView));
            regionManager.RegisterViewWithRegion("ThumbnailRegion", typeof(SingleDocumentThumbnailView));
        }
    }
}
