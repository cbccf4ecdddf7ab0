// Stand-in for Prism 5: Microsoft.Practices.Prism.Regions.IRegionMemberLifetime: a view (or its view model) with
// KeepAlive false is removed from its region when it is deactivated.
namespace Microsoft.Practices.Prism.Regions
{
    public interface IRegionMemberLifetime
    {
        bool KeepAlive { get; }
    }
}
