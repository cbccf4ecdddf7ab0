// Stand-in for Prism 5: Microsoft.Practices.Prism.Regions.RegionNavigationFailedEventArgs, a region's
// NavigationFailed event (refused, or the error).
using System;

namespace Microsoft.Practices.Prism.Regions
{
    public class RegionNavigationFailedEventArgs : EventArgs
    {
        public RegionNavigationFailedEventArgs(NavigationContext navigationContext, Exception error = null)
        {
            if (navigationContext == null)
            {
                throw new ArgumentNullException("navigationContext");
            }
            this.NavigationContext = navigationContext;
            this.Error = error;
        }

        public NavigationContext NavigationContext { get; private set; }

        public Exception Error { get; private set; }

        public Uri Uri
        {
            get { return NavigationContext.Uri; }
        }
    }
}
