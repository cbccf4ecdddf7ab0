// Stand-in for Prism 5: Microsoft.Practices.Prism.Regions.RegionNavigationEventArgs, a region's Navigating and
// Navigated events.
using System;

namespace Microsoft.Practices.Prism.Regions
{
    public class RegionNavigationEventArgs : EventArgs
    {
        public RegionNavigationEventArgs(NavigationContext navigationContext)
        {
            if (navigationContext == null)
            {
                throw new ArgumentNullException("navigationContext");
            }
            this.NavigationContext = navigationContext;
        }

        public NavigationContext NavigationContext { get; private set; }

        public Uri Uri
        {
            get { return NavigationContext.Uri; }
        }
    }
}
