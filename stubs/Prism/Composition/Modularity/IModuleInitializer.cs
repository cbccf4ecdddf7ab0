// Stand-in for Prism 5: Microsoft.Practices.Prism.Modularity.IModuleInitializer, creates one module and initializes it.
namespace Microsoft.Practices.Prism.Modularity
{
    public interface IModuleInitializer
    {
        void Initialize(ModuleInfo moduleInfo);
    }
}
