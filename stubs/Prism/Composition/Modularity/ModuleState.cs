// Stand-in for Prism 5: Microsoft.Practices.Prism.Modularity.ModuleState, how far a module has come.
namespace Microsoft.Practices.Prism.Modularity
{
    public enum ModuleState
    {
        NotStarted,
        LoadingTypes,
        ReadyForInitialization,
        Initializing,
        Initialized
    }
}
