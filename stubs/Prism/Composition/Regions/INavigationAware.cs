// Stand-in for Prism 5: Microsoft.Practices.Prism.Regions.INavigationAware, a view or view model told about
// navigation to and from it, and asked whether it is the target of a navigation request.
namespace Microsoft.Practices.Prism.Regions
{
    public interface INavigationAware
    {
        void OnNavigatedTo(NavigationContext navigationContext);

        bool IsNavigationTarget(NavigationContext navigationContext);

        void OnNavigatedFrom(NavigationContext navigationContext);
    }
}
