// Stand-in for Prism 5: Microsoft.Practices.Prism.Regions.IRegionNavigationService, navigation within one region.
using System;

namespace Microsoft.Practices.Prism.Regions
{
    /// <summary>
    /// Unlike Prism's service, this stub has no navigation Journal.
    /// </summary>
    public interface IRegionNavigationService
    {
        IRegion Region { get; set; }

        event EventHandler<RegionNavigationEventArgs> Navigating;

        event EventHandler<RegionNavigationEventArgs> Navigated;

        event EventHandler<RegionNavigationFailedEventArgs> NavigationFailed;

        void RequestNavigate(Uri target, Action<NavigationResult> navigationCallback);

        void RequestNavigate(Uri target, Action<NavigationResult> navigationCallback, NavigationParameters navigationParameters);
    }
}
