// Stand-in for Prism 5: Microsoft.Practices.Prism.Modularity.ModuleManager: initializes the catalog's modules that
// start when available, in catalog order, each once all the modules it depends on are initialized.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using Microsoft.Practices.Prism.Logging;

namespace Microsoft.Practices.Prism.Modularity
{
    public class ModuleManager : IModuleManager
    {
        private readonly IModuleInitializer moduleInitializer;
        private readonly IModuleCatalog moduleCatalog;
        private readonly ILoggerFacade loggerFacade;

        public ModuleManager(IModuleInitializer moduleInitializer, IModuleCatalog moduleCatalog, ILoggerFacade loggerFacade)
        {
            if (moduleInitializer == null)
            {
                throw new ArgumentNullException("moduleInitializer");
            }
            if (moduleCatalog == null)
            {
                throw new ArgumentNullException("moduleCatalog");
            }
            if (loggerFacade == null)
            {
                throw new ArgumentNullException("loggerFacade");
            }
            this.moduleInitializer = moduleInitializer;
            this.moduleCatalog = moduleCatalog;
            this.loggerFacade = loggerFacade;
        }

        protected IModuleCatalog ModuleCatalog
        {
            get { return moduleCatalog; }
        }

        /// <summary>
        /// Prism's manager loads each module's assembly file through its module type loaders and
        /// raises LoadModuleCompleted and ModuleDownloadProgressChanged. This stub has no type
        /// loaders and no events, and it initializes modules directly in one synchronous pass.
        /// </summary>
        public void Run()
        {
            moduleCatalog.Initialize();
            IEnumerable<ModuleInfo> whenAvailable = moduleCatalog.Modules.Where(m => m.InitializationMode == InitializationMode.WhenAvailable);
            LoadModules(moduleCatalog.CompleteListWithDependencies(whenAvailable));
        }

        public void LoadModule(string moduleName)
        {
            ModuleInfo[] module = moduleCatalog.Modules.Where(m => m.ModuleName == moduleName).ToArray();
            // Prism throws ModuleNotFoundException in this case, where this stub throws
            // InvalidOperationException.
            if (module.Length != 1)
            {
                throw new InvalidOperationException(string.Format(CultureInfo.CurrentCulture,
                    "Failed to load type for module {0}: the module is not in the catalog or is there more than once.", moduleName));
            }
            LoadModules(moduleCatalog.CompleteListWithDependencies(module));
        }

        private void LoadModules(IEnumerable<ModuleInfo> modules)
        {
            List<ModuleInfo> pending = modules.Where(m => m.State != ModuleState.Initialized).ToList();
            foreach (ModuleInfo moduleInfo in pending)
            {
                if (moduleInfo.State == ModuleState.NotStarted)
                {
                    moduleInfo.State = ModuleState.ReadyForInitialization;
                }
            }
            bool progress = true;
            while (pending.Count > 0 && progress)
            {
                progress = false;
                foreach (ModuleInfo moduleInfo in pending.ToArray())
                {
                    if (moduleCatalog.GetDependentModules(moduleInfo).All(d => d.State == ModuleState.Initialized))
                    {
                        InitializeModule(moduleInfo);
                        pending.Remove(moduleInfo);
                        progress = true;
                    }
                }
            }
        }

        private void InitializeModule(ModuleInfo moduleInfo)
        {
            moduleInfo.State = ModuleState.Initializing;
            loggerFacade.Log(string.Format(CultureInfo.CurrentCulture, "Initializing module {0}", moduleInfo.ModuleName), Category.Debug, Priority.Low);
            moduleInitializer.Initialize(moduleInfo);
            moduleInfo.State = ModuleState.Initialized;
        }
    }
}
