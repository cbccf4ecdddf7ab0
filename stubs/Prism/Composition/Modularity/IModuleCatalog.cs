// Stand-in for Prism 5: Microsoft.Practices.Prism.Modularity.IModuleCatalog, the list of modules the program loads.
using System.Collections.Generic;

namespace Microsoft.Practices.Prism.Modularity
{
    public interface IModuleCatalog
    {
        IEnumerable<ModuleInfo> Modules { get; }

        IEnumerable<ModuleInfo> GetDependentModules(ModuleInfo moduleInfo);

        IEnumerable<ModuleInfo> CompleteListWithDependencies(IEnumerable<ModuleInfo> modules);

        void Initialize();

        void AddModule(ModuleInfo moduleInfo);
    }
}
