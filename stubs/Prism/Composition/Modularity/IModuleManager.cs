// Stand-in for Prism 5: Microsoft.Practices.Prism.Modularity.IModuleManager, what loads and initializes modules.
namespace Microsoft.Practices.Prism.Modularity
{
    public interface IModuleManager
    {
        void Run();

        void LoadModule(string moduleName);
    }
}
