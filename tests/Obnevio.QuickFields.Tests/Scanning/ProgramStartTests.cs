/*
 * Reproduces the program's start up to the point where WPF would be needed. The module catalog is
 * read from the program's config in a separate AppDomain. The bootstrapper's creation steps are
 * invoked by reflection to fill a Unity container, whose registrations are then checked. The
 * processing module is initialized on that container without and then with a passing licence.
 * ConfigureContainer calls the non-public Bootstrapper type's members through the Call helper, in
 * the order the bootstrapper would.
 */
using System;
using System.IO;
using System.Linq;
using System.Reflection;
using Microsoft.Practices.Prism.Logging;
using Microsoft.Practices.Prism.Modularity;
using Microsoft.Practices.Prism.PubSubEvents;
using Microsoft.Practices.Prism.UnityExtensions;
using Obnevio.QuickFields.Commands;
using Obnevio.QuickFields.DocumentModule.Services;
using Obnevio.QuickFields.Interfaces;
using Obnevio.QuickFields.Services;
using Unity;
using Unity.Lifetime;
using Xunit;

namespace Obnevio.QuickFields.Tests.Scanning
{
    /// <summary>
    /// The program's start as far as it runs without WPF: the module catalog read from the
    /// program's app.config, the container as the bootstrapper fills it, the processing module
    /// started on it, and the refusal without a licence.
    /// </summary>
    public class ProgramStartTests
    {
        /// <summary>
        /// Loaded from the Scanning assembly by name with throwOnError true, so a renamed or
        /// missing bootstrapper fails the class's tests immediately.
        /// </summary>
        private static readonly Type BootstrapperType = typeof(Obnevio.QuickFields.Scanning.Resources).Assembly.GetType("Obnevio.QuickFields.Scanning.Bootstrapper", true);

        [Fact]
        public void TheModuleCatalogReadsTheProgramsAppConfigInDependencyOrder()
        {
            // The catalog reads the configuration of its application domain: here one set up as the program's.
            var setup = new AppDomainSetup
            {
                ApplicationBase = AppDomain.CurrentDomain.BaseDirectory,
                ConfigurationFile = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Scanning", "Data", "Scanning.exe.config")
            };
            // ConfigurationModuleCatalog reads its application domain's configuration file, so a
            // domain whose ConfigurationFile is the program's config is created; it is unloaded in
            // finally even when an assertion fails.
            AppDomain domain = AppDomain.CreateDomain("Scanning", null, setup);
            try
            {
                // DoCallBack runs the static ReadCatalog inside the new domain; the result comes
                // back as a string through SetData/GetData, which crosses the domain boundary by
                // value.
                domain.DoCallBack(ReadCatalog);
                // Each entry reads name=type(dependencies), and every dependency appears before
                // its dependent: DocumentModule, then ProcessingModule, then ScanningModule.
                Assert.Equal(
                    "DocumentModule=Obnevio.QuickFields.DocumentModule.DocumentModule();" +
                    "ProcessingModule=Obnevio.QuickFields.ProcessingModule.ProcessingModule(DocumentModule);" +
                    "ScanningModule=Obnevio.QuickFields.ScanningModule.ScanningModule(ProcessingModule)",
                    (string)domain.GetData("modules"));
            }
            finally
            {
                AppDomain.Unload(domain);
            }
        }

        private static void ReadCatalog()
        {
            var catalog = new ConfigurationModuleCatalog();
            catalog.Initialize();
            // Type.GetType with throwOnError true also proves each module's assembly can be loaded
            // from the program's folder.
            var modules = catalog.CompleteListWithDependencies(catalog.Modules).Select(m =>
                m.ModuleName + "=" + Type.GetType(m.ModuleType, true).FullName + "(" + string.Join(",", m.DependsOn) + ")");
            AppDomain.CurrentDomain.SetData("modules", string.Join(";", modules));
        }

        [Fact]
        public void TheBootstrappersContainerResolvesEveryServiceItRegisters()
        {
            IUnityContainer container = ConfigureContainer();

            // The catalog holds the shell's own modules first.
            var catalog = container.Resolve<IModuleCatalog>();
            // The bootstrapper puts the shell's own modules at the head of the catalog, ahead of
            // anything read from configuration.
            Assert.Equal(new[] { "ShellModule", "StartPageModule" }, catalog.Modules.Take(2).Select(m => m.ModuleName));

            // The gesture service is registered as its static instance rather than created by the
            // container.
            Assert.Same(GestureService.Instance, container.Resolve<IGestureService>());
            Assert.IsType<WorkspaceService>(container.Resolve<IWorkspaceService>());
            Assert.IsType<ApplicationManagementService>(container.Resolve<IApplicationManagementService>());
            Assert.IsType<AccountService>(container.Resolve<IAccountService>());
            Assert.IsType<QuickFieldsLicenseService>(container.Resolve<ILicenseService>());
            Assert.IsType<OptionsService>(container.Resolve<IOptionsService>());
            Assert.IsType<LayoutService>(container.Resolve<ILayoutService>());
            Assert.IsType<DirectoryService>(container.Resolve<IDirectoryService>());
            Assert.IsType<BatchManager>(container.Resolve<IBatchService>());
            Assert.IsType<QuickFieldsServerService>(container.Resolve<IProcessConfigurationService>());
            Assert.IsType<ConfigurationService>(container.Resolve<IConfigurationService>());
            Assert.IsType<Obnevio.QuickFields.BriviZo.Services.LFCEPostProcessingService>(container.Resolve<ILFCEPostProcessingService>());
            Assert.IsType<Obnevio.QuickFields.BriviZo.Services.ObnevioServerService>(container.Resolve<IDocumentRepositoryService>());
            Assert.IsType<Obnevio.QuickFields.BriviZo.Services.BriviZoManager>(container.Resolve<IBriviZoManager>());
            Assert.IsType<Obnevio.QuickFields.BriviZo.Services.ObnevioFolderBrowserService>(container.Resolve<IFolderBrowserService>());
            Assert.IsType<Obnevio.QuickFields.BriviZo.Services.FieldsService>(container.Resolve<IFieldsService>());
            Assert.IsType<Obnevio.QuickFields.BriviZo.Services.TagsService>(container.Resolve<ITagsService>());
            Assert.IsType<Obnevio.QuickFields.BriviZo.Services.StorageService>(container.Resolve<IStorageService>());
            // Singletons: the shell and the modules share one of each.
            Assert.Same(container.Resolve<IOptionsService>(), container.Resolve<IOptionsService>());
        }

        [Fact]
        public void WithoutALicenceTheProcessingModuleRefusesToStart()
        {
            IUnityContainer container = ConfigureContainer();
            // The processing module resolves services that the document module would otherwise
            // have registered, so they are added before it starts.
            RegisterDocumentModuleServices(container);

            // The licence is checked when the processing service is created; here there is no licence.
            var refusal = Assert.ThrowsAny<Exception>(() => new ProcessingModule.ProcessingModule(container).Initialize());
            Exception cause = refusal;
            while (cause.InnerException != null)
            {
                cause = cause.InnerException;
            }
            // Without a licence file the innermost cause is a FileNotFoundException.
            Assert.IsType<FileNotFoundException>(cause);

            // Behind the check (the licence the program would have checked) the module starts and
            // finds the post-processing queue it hands documents to.
            container.RegisterInstance<ILicenseService>(new ServerConfigurationTests.LicenseBehindCheck());
            new ProcessingModule.ProcessingModule(container).Initialize();
            Assert.NotNull(container.Resolve<IProcessingService>());
            Assert.IsType<ProcessingModule.Services.DocumentProcessingService>(container.Resolve<IDocumentProcessingService>());
        }

        /// <summary>
        /// The bootstrapper's steps before the shell: logger, module catalog, container, ConfigureContainer.
        /// </summary>
        private static IUnityContainer ConfigureContainer()
        {
            // The constructor may be non-public, hence the nonPublic flag. Logger, catalog and
            // container are set before ConfigureContainer runs its registrations, the order the
            // bootstrapper itself follows. The registered logger is checked last, after
            // ConfigureContainer.
            var bootstrapper = (UnityBootstrapper)Activator.CreateInstance(BootstrapperType, true);
            Call(bootstrapper, "Logger", Call(bootstrapper, "CreateLogger"));
            Call(bootstrapper, "ModuleCatalog", Call(bootstrapper, "CreateModuleCatalog"));
            Call(bootstrapper, "Container", Call(bootstrapper, "CreateContainer"));
            Call(bootstrapper, "ConfigureContainer");
            Assert.IsType<Obnevio.QuickFields.ExceptionHandling.QuickFieldsLoggerAdapter>(bootstrapper.Container.Resolve<ILoggerFacade>());
            return bootstrapper.Container;
        }

        /// <summary>What 011's document module registers for the processing module.</summary>
        private static void RegisterDocumentModuleServices(IUnityContainer container)
        {
            // ContainerControlledLifetimeManager gives one instance per container, matching the
            // singletons the other services expect.
            container.RegisterType<IDocumentValidationService, DocumentValidationService>(new ContainerControlledLifetimeManager());
            container.RegisterType<ILocalDocumentService, LocalDocumentService>(new ContainerControlledLifetimeManager());
            container.RegisterType<IFieldValidationService, FieldValidationService>(new ContainerControlledLifetimeManager());
        }

        /// <summary>
        /// Looks up member first as a property and then as a method, walking from the runtime type
        /// up through its base types. DeclaredOnly is used at each level so private members of base
        /// classes are found, which an inherited lookup would miss. A property is set with value,
        /// through its setter even when the setter is protected, and null is returned. Otherwise
        /// the parameterless method is invoked and its result returned. A name that matches both a
        /// property and a method always resolves to the property.
        /// </summary>
        private static object Call(object target, string member, object value = null)
        {
            Type type = target.GetType();
            PropertyInfo property = null;
            for (Type t = type; t != null && property == null; t = t.BaseType)
            {
                property = t.GetProperty(member, BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance | BindingFlags.DeclaredOnly);
            }
            if (property != null)
            {
                property.GetSetMethod(true).Invoke(target, new[] { value });
                return null;
            }
            MethodInfo method = null;
            for (Type t = type; t != null && method == null; t = t.BaseType)
            {
                method = t.GetMethod(member, BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance | BindingFlags.DeclaredOnly);
            }
            return method.Invoke(target, null);
        }
    }
}
