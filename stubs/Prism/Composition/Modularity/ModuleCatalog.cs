// Stand-in for Prism 5: Microsoft.Practices.Prism.Modularity.ModuleCatalog, the modules added in code (and, in
// derived catalogs, loaded from elsewhere on Initialize), checked for unknown and circular dependencies.
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Globalization;
using System.Linq;

namespace Microsoft.Practices.Prism.Modularity
{
    public class ModuleCatalog : IModuleCatalog
    {
        private readonly Collection<ModuleInfo> items = new Collection<ModuleInfo>();
        private bool isLoaded;

        public ModuleCatalog()
        {
        }

        public ModuleCatalog(IEnumerable<ModuleInfo> modules)
        {
            if (modules == null)
            {
                throw new ArgumentNullException("modules");
            }
            foreach (ModuleInfo moduleInfo in modules)
            {
                items.Add(moduleInfo);
            }
        }

        /// <summary>
        /// Items holds only ModuleInfo objects in this stub, while Prism's catalog holds catalog
        /// items, so groups of modules can be added there as well.
        /// </summary>
        public Collection<ModuleInfo> Items
        {
            get { return items; }
        }

        public virtual IEnumerable<ModuleInfo> Modules
        {
            get { return items; }
        }

        public virtual void Initialize()
        {
            if (!isLoaded)
            {
                Load();
            }
            Validate();
        }

        public virtual void Load()
        {
            isLoaded = true;
            InnerLoad();
        }

        /// <summary>Derived catalogs add the modules they read here.</summary>
        protected virtual void InnerLoad()
        {
        }

        public virtual void AddModule(ModuleInfo moduleInfo)
        {
            items.Add(moduleInfo);
        }

        public ModuleCatalog AddModule(Type moduleType, params string[] dependsOn)
        {
            return AddModule(moduleType, InitializationMode.WhenAvailable, dependsOn);
        }

        public ModuleCatalog AddModule(Type moduleType, InitializationMode initializationMode, params string[] dependsOn)
        {
            if (moduleType == null)
            {
                throw new ArgumentNullException("moduleType");
            }
            ModuleInfo moduleInfo = new ModuleInfo(moduleType.Name, moduleType.AssemblyQualifiedName, dependsOn);
            moduleInfo.InitializationMode = initializationMode;
            AddModule(moduleInfo);
            return this;
        }

        public virtual IEnumerable<ModuleInfo> GetDependentModules(ModuleInfo moduleInfo)
        {
            return Modules.Where(m => moduleInfo.DependsOn.Contains(m.ModuleName));
        }

        /// <summary>The given modules with every module they depend on, directly or not, dependencies first.</summary>
        public virtual IEnumerable<ModuleInfo> CompleteListWithDependencies(IEnumerable<ModuleInfo> modules)
        {
            if (modules == null)
            {
                throw new ArgumentNullException("modules");
            }
            List<ModuleInfo> complete = new List<ModuleInfo>();
            foreach (ModuleInfo moduleInfo in modules)
            {
                AddWithDependencies(moduleInfo, complete);
            }
            return complete;
        }

        private void AddWithDependencies(ModuleInfo moduleInfo, List<ModuleInfo> complete)
        {
            if (complete.Contains(moduleInfo))
            {
                return;
            }
            foreach (ModuleInfo dependency in GetDependentModules(moduleInfo))
            {
                AddWithDependencies(dependency, complete);
            }
            complete.Add(moduleInfo);
        }

        /// <summary>
        /// This stub throws InvalidOperationException for duplicate names, unknown dependencies and
        /// cycles, where Prism throws its own modularity exceptions, such as
        /// DuplicateModuleException and CyclicDependencyFoundException. It also leaves out Prism's
        /// check that no WhenAvailable module depends on an OnDemand module.
        /// </summary>
        protected virtual void Validate()
        {
            List<string> names = new List<string>();
            foreach (ModuleInfo moduleInfo in Modules)
            {
                if (names.Contains(moduleInfo.ModuleName))
                {
                    throw new InvalidOperationException(string.Format(CultureInfo.CurrentCulture,
                        "A duplicated module with name {0} has been found by the loader.", moduleInfo.ModuleName));
                }
                names.Add(moduleInfo.ModuleName);
            }
            foreach (ModuleInfo moduleInfo in Modules)
            {
                foreach (string dependency in moduleInfo.DependsOn)
                {
                    if (!names.Contains(dependency))
                    {
                        throw new InvalidOperationException(string.Format(CultureInfo.CurrentCulture,
                            "Module {0} depends on module {1}, which is not in the catalog.", moduleInfo.ModuleName, dependency));
                    }
                }
                CheckCycle(moduleInfo, new List<ModuleInfo>());
            }
        }

        private void CheckCycle(ModuleInfo moduleInfo, List<ModuleInfo> path)
        {
            if (path.Contains(moduleInfo))
            {
                throw new InvalidOperationException(string.Format(CultureInfo.CurrentCulture,
                    "At least one cyclic dependency has been found in the module catalog (module {0}).", moduleInfo.ModuleName));
            }
            path.Add(moduleInfo);
            foreach (ModuleInfo dependency in GetDependentModules(moduleInfo))
            {
                CheckCycle(dependency, path);
            }
            path.Remove(moduleInfo);
        }
    }
}
