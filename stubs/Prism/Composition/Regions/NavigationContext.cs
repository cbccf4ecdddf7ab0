// Stand-in for Prism 5: Microsoft.Practices.Prism.Regions.NavigationContext, one navigation request: the service
// doing it, the target URI and the parameters (those passed plus those in the URI's query).
using System;

namespace Microsoft.Practices.Prism.Regions
{
    /// <summary>
    /// Holds a navigation request; the URI query goes into the caller's parameters object itself,
    /// where Prism fills a new one.
    /// </summary>
    public class NavigationContext
    {
        public NavigationContext(IRegionNavigationService navigationService, Uri uri)
            : this(navigationService, uri, null)
        {
        }

        public NavigationContext(IRegionNavigationService navigationService, Uri uri, NavigationParameters navigationParameters)
        {
            this.NavigationService = navigationService;
            this.Uri = uri;
            this.Parameters = navigationParameters ?? new NavigationParameters();
            if (uri != null)
            {
                string original = uri.OriginalString;
                int query = original.IndexOf('?');
                if (query >= 0)
                {
                    foreach (var entry in new NavigationParameters(original.Substring(query)))
                    {
                        this.Parameters.Add(entry.Key, entry.Value);
                    }
                }
            }
        }

        public IRegionNavigationService NavigationService { get; private set; }

        public Uri Uri { get; private set; }

        public NavigationParameters Parameters { get; private set; }
    }
}
