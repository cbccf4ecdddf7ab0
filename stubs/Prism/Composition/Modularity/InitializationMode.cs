// Stand-in for Prism 5: Microsoft.Practices.Prism.Modularity.InitializationMode, when a module is initialized.
namespace Microsoft.Practices.Prism.Modularity
{
    public enum InitializationMode
    {
        WhenAvailable,
        OnDemand
    }
}
