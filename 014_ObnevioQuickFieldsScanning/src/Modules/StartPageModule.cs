using Microsoft.Practices.Prism.Modularity;
using Microsoft.Practices.Prism.Regions;
using Obnevio.QuickFields.Scanning.ViewModels;
using Obnevio.QuickFields.Scanning.Views;
using Unity;
using Unity.Lifetime;

namespace Obnevio.QuickFields.Scanning
{
    /// <summary>
    /// The start page's parts: the pages of its content region (New, Open, Account, About), the
    /// capture sources of New and the lists of Open, by the names the view models navigate to, and
    /// the view models they share (the start page's, New's with the workspace being set up, Open's).
    /// </summary>
    public class StartPageModule : IModule
    {
        private readonly IUnityContainer container;
        private readonly IRegionManager regionManager;

        public StartPageModule(IUnityContainer container, IRegionManager regionManager)
        {
            this.container = container;
            this.regionManager = regionManager;
        }

        public void Initialize()
        {
            container.RegisterType<StartPageNewViewModel>(new ContainerControlledLifetimeManager());
            container.RegisterType<StartPageOpenViewModel>(new ContainerControlledLifetimeManager());

            container.RegisterType<object, StartPageNew>("NewPage", new ContainerControlledLifetimeManager());
            container.RegisterType<object, StartPageOpen>("OpenPage", new ContainerControlledLifetimeManager());
            container.RegisterType<object, StartPageAccount>("AccountPage", new ContainerControlledLifetimeManager());
            container.RegisterType<object, StartPageAbout>("AboutPage", new ContainerControlledLifetimeManager());

            container.RegisterType<object, StartPageFromComputer>("UniversalCapture", new ContainerControlledLifetimeManager());
            container.RegisterType<object, StartPageFromObnevio>("LFCaptureEngine", new ContainerControlledLifetimeManager());
            container.RegisterType<object, StartPageFromScanner>("Scanner", new ContainerControlledLifetimeManager());

            container.RegisterType<object, StartPageRecent>("Recent", new ContainerControlledLifetimeManager());
            container.RegisterType<object, StartPageSessions>("Sessions", new ContainerControlledLifetimeManager());
            container.RegisterType<object, StartPageWorkspaces>("Workspaces", new ContainerControlledLifetimeManager());
            container.RegisterType<object, StartPageBatches>("Batches", new ContainerControlledLifetimeManager());

            // New selects its first capture source when it becomes active, before its region is
            // there: the region starts with that source's page.
            regionManager.RegisterViewWithRegion("StartNewSubContentRegion", () => container.Resolve<object>("UniversalCapture"));
            // Open's region likewise starts with its first list (Open selects it when the first
            // recent item arrives).
            regionManager.RegisterViewWithRegion("StartOpenSubContentRegion", () => container.Resolve<object>("Recent"));
        }
    }
}
