using Microsoft.Practices.Prism.Modularity;
using Microsoft.Practices.Prism.Regions;
using Obnevio.QuickFields.Scanning.ViewModels;
using Obnevio.QuickFields.Scanning.Views;
using Unity;
using Unity.Lifetime;

namespace Obnevio.QuickFields.Scanning
{
    /// <summary>
    /// The shell's own views, which the main region navigates between: the start page, shown
    /// first, and the application view (ribbon, panes, document area).
    /// </summary>
    public class ShellModule : IModule
    {
        private readonly IUnityContainer container;
        private readonly IRegionManager regionManager;

        public ShellModule(IUnityContainer container, IRegionManager regionManager)
        {
            this.container = container;
            this.regionManager = regionManager;
        }

        public void Initialize()
        {
            // The start page's view model is shared with the pages StartPageModule registers; the
            // start page is made here, first.
            container.RegisterType<StartPageViewModel>(new ContainerControlledLifetimeManager());
            container.RegisterType<object, StartPageView>("StartPageView", new ContainerControlledLifetimeManager());
            container.RegisterType<object, ApplicationView>("ApplicationView", new ContainerControlledLifetimeManager());
            regionManager.RegisterViewWithRegion("MainRegion", () => container.Resolve<object>("StartPageView"));
            // The start page navigates the document area when a workspace opens, before the
            // application view (and its region) is there the first time: the region starts with
            // that view (011 registers it by this name).
            regionManager.RegisterViewWithRegion("CenterRegion", () => container.Resolve<object>("DocumentsThumbnailView"));
        }
    }
}
