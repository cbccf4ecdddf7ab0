// Stand-in for Prism 5: Microsoft.Practices.Prism.Regions.IRegionNavigationContentLoader, finds or creates the view
// a navigation request names.
namespace Microsoft.Practices.Prism.Regions
{
    public interface IRegionNavigationContentLoader
    {
        object LoadContent(IRegion region, NavigationContext navigationContext);
    }
}
