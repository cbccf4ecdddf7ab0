// Stand-in for Prism 5: Microsoft.Practices.Prism.Modularity.IModule, the contract of a module the
// bootstrapper loads (it registers the module's types in the container).
namespace Microsoft.Practices.Prism.Modularity
{
    public interface IModule
    {
        void Initialize();
    }
}
