// Stand-in for Prism 5: Microsoft.Practices.Prism.UnityExtensions.UnityBootstrapper. Run: logger, module catalog,
// container, ConfigureContainer (the logger, the catalog and Prism's services: service locator, module manager,
// region manager, event aggregator, navigation), service locator, shell (given the region manager; the regions in
// its XAML register), InitializeShell, then the modules.
using System;
using System.Globalization;
using CommonServiceLocator;
using Microsoft.Practices.Prism.Logging;
using Microsoft.Practices.Prism.Modularity;
using Microsoft.Practices.Prism.PubSubEvents;
using Microsoft.Practices.Prism.Regions;
using Microsoft.Practices.Prism.UnityExtensions.Regions;
using Unity;
using Unity.Lifetime;

namespace Microsoft.Practices.Prism.UnityExtensions
{
    public abstract class UnityBootstrapper : Bootstrapper
    {
        private bool useDefaultConfiguration = true;

        public IUnityContainer Container { get; protected set; }

        /// <summary>
        /// Unlike Prism 5's UnityBootstrapper, this stub's Run never calls
        /// ConfigureRegionAdapterMappings, ConfigureDefaultRegionBehaviors or
        /// RegisterFrameworkExceptionTypes. No region adapter mappings or default region behaviors
        /// are set up before the shell is created.
        /// </summary>
        public override void Run(bool runWithDefaultConfiguration)
        {
            this.useDefaultConfiguration = runWithDefaultConfiguration;

            this.Logger = this.CreateLogger();
            if (this.Logger == null)
            {
                throw new InvalidOperationException("The ILoggerFacade is required and cannot be null.");
            }
            this.Logger.Log("Logger was created successfully", Category.Debug, Priority.Low);

            this.ModuleCatalog = this.CreateModuleCatalog();
            if (this.ModuleCatalog == null)
            {
                throw new InvalidOperationException("The IModuleCatalog is required and cannot be null in order to initialize the modules.");
            }
            this.ConfigureModuleCatalog();

            this.Container = this.CreateContainer();
            if (this.Container == null)
            {
                throw new InvalidOperationException("The IUnityContainer is required and cannot be null.");
            }
            this.ConfigureContainer();
            this.ConfigureServiceLocator();

            this.Shell = this.CreateShell();
            if (this.Shell != null)
            {
                RegionManager.SetRegionManager(this.Shell, this.Container.Resolve<IRegionManager>());
                RegionManager.UpdateRegions();
                this.InitializeShell();
            }

            if (this.Container.IsRegistered<IModuleManager>())
            {
                this.InitializeModules();
            }
            this.Logger.Log("Bootstrapper sequence completed", Category.Debug, Priority.Low);
        }

        protected override void ConfigureServiceLocator()
        {
            IServiceLocator serviceLocator = this.Container.Resolve<IServiceLocator>();
            ServiceLocator.SetLocatorProvider(() => serviceLocator);
        }

        protected virtual void ConfigureContainer()
        {
            this.Container.RegisterInstance<ILoggerFacade>(this.Logger);
            this.Container.RegisterInstance(this.ModuleCatalog);
            // Prism 5 also registers RegionAdapterMappings, the region view registry, the region
            // behavior factory, and the navigation journal and its entries by default. This stub
            // registers only the types below.
            if (this.useDefaultConfiguration)
            {
                RegisterTypeIfMissing(typeof(IServiceLocator), typeof(UnityServiceLocatorAdapter), true);
                RegisterTypeIfMissing(typeof(IModuleInitializer), typeof(ModuleInitializer), true);
                RegisterTypeIfMissing(typeof(IModuleManager), typeof(ModuleManager), true);
                RegisterTypeIfMissing(typeof(IRegionManager), typeof(RegionManager), true);
                RegisterTypeIfMissing(typeof(IEventAggregator), typeof(EventAggregator), true);
                RegisterTypeIfMissing(typeof(IRegionNavigationService), typeof(RegionNavigationService), false);
                RegisterTypeIfMissing(typeof(IRegionNavigationContentLoader), typeof(UnityRegionNavigationContentLoader), true);
            }
        }

        protected override void InitializeModules()
        {
            IModuleManager manager;
            try
            {
                manager = this.Container.Resolve<IModuleManager>();
            }
            catch (ResolutionFailedException ex)
            {
                if (ex.Message.Contains("IModuleCatalog"))
                {
                    throw new InvalidOperationException("The IModuleCatalog is required and cannot be null in order to initialize the modules.");
                }
                throw;
            }
            manager.Run();
        }

        protected virtual IUnityContainer CreateContainer()
        {
            return new UnityContainer();
        }

        /// <summary>Registers the mapping unless the application registered the type already (then logs and skips).</summary>
        protected void RegisterTypeIfMissing(Type fromType, Type toType, bool registerAsSingleton)
        {
            if (fromType == null)
            {
                throw new ArgumentNullException("fromType");
            }
            if (toType == null)
            {
                throw new ArgumentNullException("toType");
            }
            if (this.Container.IsRegistered(fromType))
            {
                this.Logger.Log(string.Format(CultureInfo.CurrentCulture, "Type '{0}' was already registered by the application. Skipping", fromType.Name),
                    Category.Debug, Priority.Low);
            }
            else if (registerAsSingleton)
            {
                this.Container.RegisterType(fromType, toType, new ContainerControlledLifetimeManager());
            }
            else
            {
                this.Container.RegisterType(fromType, toType);
            }
        }
    }
}
