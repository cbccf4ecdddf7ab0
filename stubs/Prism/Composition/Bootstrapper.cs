// Stand-in for Prism 5: Microsoft.Practices.Prism.Bootstrapper, the start sequence a container-specific
// bootstrapper (UnityBootstrapper) runs: logger, module catalog, container, shell, modules.
using System.Windows;
using CommonServiceLocator;
using Microsoft.Practices.Prism.Logging;
using Microsoft.Practices.Prism.Modularity;

namespace Microsoft.Practices.Prism
{
    public abstract class Bootstrapper
    {
        protected ILoggerFacade Logger { get; set; }

        protected IModuleCatalog ModuleCatalog { get; set; }

        protected DependencyObject Shell { get; set; }

        protected virtual ILoggerFacade CreateLogger()
        {
            return new TextLogger();
        }

        public void Run()
        {
            this.Run(true);
        }

        public abstract void Run(bool runWithDefaultConfiguration);

        protected virtual IModuleCatalog CreateModuleCatalog()
        {
            return new ModuleCatalog();
        }

        protected virtual void ConfigureModuleCatalog()
        {
        }

        /// <summary>Runs the module manager: every module that is available at start is created and initialized.</summary>
        protected virtual void InitializeModules()
        {
            IModuleManager manager = ServiceLocator.Current.GetInstance<IModuleManager>();
            manager.Run();
        }

        protected abstract DependencyObject CreateShell();

        protected virtual void InitializeShell()
        {
        }

        protected abstract void ConfigureServiceLocator();
    }
}
