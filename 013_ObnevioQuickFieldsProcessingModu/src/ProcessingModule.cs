using Microsoft.Practices.Prism.Modularity;
using Obnevio.QuickFields.Interfaces;
using Obnevio.QuickFields.ProcessingModule.Services;
using Unity;
using Unity.Lifetime;

namespace Obnevio.QuickFields.ProcessingModule
{
    /// <summary>
    /// Registers the processing services as singletons and creates them at once: they subscribe to
    /// the scanning and document events in their constructors.
    /// </summary>
    public class ProcessingModule : IModule
    {
        private readonly IUnityContainer container;

        public ProcessingModule(IUnityContainer container)
        {
            this.container = container;
        }

        public void Initialize()
        {
            // The processing service hands documents with post-processes to this queue; nothing
            // else registers it.
            if (!container.IsRegistered<IDocumentProcessingService>())
            {
                container.RegisterType<IDocumentProcessingService, DocumentProcessingService>(new ContainerControlledLifetimeManager());
            }
            container.RegisterType<IProcessingService, ProcessingService>(new ContainerControlledLifetimeManager());
            container.RegisterType<IFieldProcessingService, FieldProcessingService>(new ContainerControlledLifetimeManager());
            container.RegisterType<IPageReprocessingService, PageReprocessingService>(new ContainerControlledLifetimeManager());

            container.Resolve<IProcessingService>();
            container.Resolve<IFieldProcessingService>();
            container.Resolve<IPageReprocessingService>();
        }
    }
}
