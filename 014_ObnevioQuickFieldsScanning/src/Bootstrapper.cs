/*
 * Starts the scanning application through Prism's Unity bootstrapper, which calls these overrides
 * in a fixed order: logger, module catalog, container setup, then shell creation and display.
 * ConfigureContainer maps each service interface to an implementation. Where a named container
 * configuration can supply a mapping, the default implementation is registered only if that load
 * returns false. CreateShell then resolves the Shell window from the finished container, and
 * InitializeShell makes it the application's main window and shows it.
 */
using System;
using System.Windows;
using Obnevio.QuickFields.Commands;
using Obnevio.QuickFields.Extensions;
using Obnevio.QuickFields.BriviZo;
using Obnevio.QuickFields.BriviZo.Services;
using Obnevio.QuickFields.Scanning.ViewModels;
using Obnevio.QuickFields.Services;
using Microsoft.Practices.Prism.Modularity;
using Microsoft.Practices.Prism.UnityExtensions;
using Unity;
using Unity.Lifetime;
using Obnevio.QuickFields.Interfaces;
using Obnevio.QuickFields.ExceptionHandling;

namespace Obnevio.QuickFields.Scanning
{
    class Bootstrapper : UnityBootstrapper
    {
        /// <summary>
        /// Created with the bootstrapper so that CreateLogger hands Prism this same adapter instead
        /// of building one.
        /// </summary>
        private readonly QuickFieldsLoggerAdapter logger = new QuickFieldsLoggerAdapter();

        protected override DependencyObject CreateShell()
        {            
            // Unity builds Shell through its greediest constructor, so the ShellViewModel
            // singleton registered below is injected and becomes the DataContext.
            return Container.Resolve(typeof(Shell), "Shell") as DependencyObject;           
        }


        protected override void InitializeShell()
        {
            base.InitializeShell();
            // The shell must be a Window; any other DependencyObject from CreateShell would make
            // this cast throw.
            Application.Current.MainWindow = (Window)this.Shell;
            Application.Current.MainWindow.Show();
        }

        protected override Microsoft.Practices.Prism.Logging.ILoggerFacade CreateLogger()
        {
            return logger;
        }

        protected override IModuleCatalog CreateModuleCatalog()
        {
            ConfigurationModuleCatalog catalog = new ConfigurationModuleCatalog();
            Type shellModuleType = typeof(ShellModule);
            // Modules are added by type name and assembly-qualified name, so the catalog loads
            // them by reflection rather than by direct reference.
            catalog.AddModule(new ModuleInfo(shellModuleType.Name, shellModuleType.AssemblyQualifiedName));
            Type startPageModuleType = typeof(StartPageModule);
            catalog.AddModule(new ModuleInfo(startPageModuleType.Name, startPageModuleType.AssemblyQualifiedName));
            return catalog;
        }

        protected override void ConfigureContainer()
        {
            base.ConfigureContainer();

            // A single existing GestureService instance is held by the container, so every resolve
            // of IGestureService returns that same object.
            Container.RegisterInstance<IGestureService>(GestureService.Instance, new ContainerControlledLifetimeManager());

            // The final true registers each mapping as a singleton, and RegisterTypeIfMissing
            // leaves any earlier mapping for the interface untouched.
            RegisterTypeIfMissing(typeof(IWorkspaceService), typeof(WorkspaceService), true);
            RegisterTypeIfMissing(typeof(IApplicationManagementService), typeof(ApplicationManagementService), true);
            RegisterTypeIfMissing(typeof(IAccountService), typeof(AccountService), true);
            RegisterTypeIfMissing(typeof(ILicenseService), typeof(QuickFieldsLicenseService), true);
            RegisterTypeIfMissing(typeof(IOptionsService), typeof(OptionsService), true);
            RegisterTypeIfMissing(typeof(ILayoutService), typeof(LayoutService), true);
            RegisterTypeIfMissing(typeof(IDirectoryService), typeof(DirectoryService), true);
            RegisterTypeIfMissing(typeof(IBatchService), typeof(BatchManager), true);
            RegisterTypeIfMissing(typeof(ILFCEPostProcessingService), typeof(LFCEPostProcessingService), true);

            // If the named configuration is loaded, it supplies the mapping and the default below
            // is skipped; a false result falls back to the built-in type.
            if (!Container.LoadConfiguration("sessionManagementService", false))
            {
                RegisterTypeIfMissing(typeof(IProcessConfigurationService), typeof(QuickFieldsServerService), true);
            }

            if (!Container.LoadConfiguration("configurationService", false))
            {
                RegisterTypeIfMissing(typeof(IConfigurationService), typeof(ConfigurationService), true);
            }
            
            if (!Container.LoadConfiguration("repositoryService", false))
            {
                RegisterTypeIfMissing(typeof(IDocumentRepositoryService), typeof(ObnevioServerService), true);
            }

            if (!Container.LoadConfiguration("connectionManager", false))
            {
                RegisterTypeIfMissing(typeof(IBriviZoManager), typeof(BriviZoManager), true);
            }

            RegisterTypeIfMissing(typeof(IFolderBrowserService), typeof(ObnevioFolderBrowserService), true);
            // The repository's fields and tags (the document and scanning modules resolve them) and
            // the storing of documents, which nothing else registers.
            RegisterTypeIfMissing(typeof(IFieldsService), typeof(FieldsService), true);
            RegisterTypeIfMissing(typeof(ITagsService), typeof(TagsService), true);
            RegisterTypeIfMissing(typeof(IStorageService), typeof(StorageService), true);
 

            // Registered as singletons, so the Shell and anything else resolving these view models
            // share one instance each.
            RegisterTypeIfMissing(typeof(ShellViewModel), typeof(ShellViewModel), true);
            RegisterTypeIfMissing(typeof(OptionsViewModel), typeof(OptionsViewModel), true);
        }
    }
}
