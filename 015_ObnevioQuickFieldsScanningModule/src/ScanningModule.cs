using Microsoft.Practices.Prism.Modularity;
using Microsoft.Practices.Prism.Regions;
using Obnevio.QuickFields.Interfaces;
using Obnevio.QuickFields.ScanningModule.Services;
using Obnevio.QuickFields.ScanningModule.ViewModels;
using Obnevio.QuickFields.ScanningModule.Views;
using Unity;
using Unity.Lifetime;

namespace Obnevio.QuickFields.ScanningModule
{
    /// <summary>
    /// Registers the scanning service and the scanning toolbar: the start/stop control in its region,
    /// and the toolbars of each engine kind as navigation targets of the engine-specific region.
    /// </summary>
    public class ScanningModule : IModule
    {
        private readonly IUnityContainer container;
        private readonly IRegionManager regionManager;

        public ScanningModule(IUnityContainer container, IRegionManager regionManager)
        {
            this.container = container;
            this.regionManager = regionManager;
        }

        public void Initialize()
        {
            container.RegisterType<IScanningService, ScanningService>(new ContainerControlledLifetimeManager());

            // One scanner view model: the engine toolbars register their settings with it.
            container.RegisterType<ScannerViewModel>(new ContainerControlledLifetimeManager());
            container.RegisterType<UniversalCaptureViewModel>(new ContainerControlledLifetimeManager());
            container.RegisterType<GeneralScannerViewModel>(new ContainerControlledLifetimeManager());
            container.RegisterType<LfCaptureViewModel>(new ContainerControlledLifetimeManager());

            // The engine toolbars, navigated to by name (ScannerViewModel.ShowScannerSpecificToolbar).
            container.RegisterType<object, UniversalCaptureToolbar>(SR.UCCaptureRoute, new ContainerControlledLifetimeManager());
            container.RegisterType<object, ScannerToolbar>(SR.ScannerRoute, new ContainerControlledLifetimeManager());
            container.RegisterType<object, LfCaptureToolbar>(SR.LfCaptureRoute, new ContainerControlledLifetimeManager());

            container.Resolve<IScanningService>();
            regionManager.RegisterViewWithRegion(SR.ScannerControlRegion, typeof(ScannerControlToolbar));
        }
    }
}
