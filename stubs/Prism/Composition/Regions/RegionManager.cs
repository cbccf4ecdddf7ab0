// Stand-in for Prism 5: Microsoft.Practices.Prism.Regions.RegionManager. The attached properties XAML uses
// (RegionName makes the element a region host, RegionContext is the context its views get, RegionManager is the
// manager found by walking up from a host), the region collection, views registered with region names, and
// navigation by region name.
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Windows;
using CommonServiceLocator;

namespace Microsoft.Practices.Prism.Regions
{
    public class RegionManager : IRegionManager
    {
        public static readonly DependencyProperty RegionNameProperty =
            DependencyProperty.RegisterAttached("RegionName", typeof(string), typeof(RegionManager), new PropertyMetadata(OnSetRegionNameCallback));

        public static readonly DependencyProperty RegionManagerProperty =
            DependencyProperty.RegisterAttached("RegionManager", typeof(IRegionManager), typeof(RegionManager), null);

        public static readonly DependencyProperty RegionContextProperty =
            DependencyProperty.RegisterAttached("RegionContext", typeof(object), typeof(RegionManager), new PropertyMetadata(OnRegionContextChanged));

        private static readonly List<WeakReference> regionHosts = new List<WeakReference>();

        private readonly RegionCollection regionCollection;
        /// <summary>
        /// Registrations are kept per manager. Only regions in this manager get these views, and
        /// regions of a manager from CreateRegionManager do not. Prism keeps registrations in the
        /// one IRegionViewRegistry from the service locator and fills every region with the name.
        /// </summary>
        private readonly Dictionary<string, List<Func<object>>> registeredViews = new Dictionary<string, List<Func<object>>>();

        public RegionManager()
        {
            regionCollection = new RegionCollection(this);
            regionCollection.CollectionChanged += RegionCollection_CollectionChanged;
        }

        public IRegionCollection Regions
        {
            get { return regionCollection; }
        }

        public static void SetRegionName(DependencyObject regionTarget, string regionName)
        {
            if (regionTarget == null)
            {
                throw new ArgumentNullException("regionTarget");
            }
            regionTarget.SetValue(RegionNameProperty, regionName);
        }

        public static string GetRegionName(DependencyObject regionTarget)
        {
            if (regionTarget == null)
            {
                throw new ArgumentNullException("regionTarget");
            }
            return regionTarget.GetValue(RegionNameProperty) as string;
        }

        public static IRegionManager GetRegionManager(DependencyObject target)
        {
            if (target == null)
            {
                throw new ArgumentNullException("target");
            }
            return (IRegionManager)target.GetValue(RegionManagerProperty);
        }

        public static void SetRegionManager(DependencyObject target, IRegionManager value)
        {
            if (target == null)
            {
                throw new ArgumentNullException("target");
            }
            target.SetValue(RegionManagerProperty, value);
        }

        public static object GetRegionContext(DependencyObject target)
        {
            if (target == null)
            {
                throw new ArgumentNullException("target");
            }
            return target.GetValue(RegionContextProperty);
        }

        public static void SetRegionContext(DependencyObject target, object value)
        {
            if (target == null)
            {
                throw new ArgumentNullException("target");
            }
            target.SetValue(RegionContextProperty, value);
        }

        /// <summary>
        /// Registers each region host declared in XAML with the manager found above it, and unregisters hosts that
        /// have none any more (their view was removed from its region).
        /// </summary>
        public static void UpdateRegions()
        {
            // Exceptions thrown while hosts update pass through unchanged. Prism wraps them in an
            // UpdateRegionsException.
            if (regionHosts.Count > 0)
            {
                RegionHosts.Update(regionHosts);
            }
        }

        private static void OnSetRegionNameCallback(DependencyObject element, DependencyPropertyChangedEventArgs args)
        {
            if (DesignerProperties.GetIsInDesignMode(element))
            {
                return;
            }
            RegionHosts.Track(element, regionHosts);
        }

        private static void OnRegionContextChanged(DependencyObject element, DependencyPropertyChangedEventArgs args)
        {
            // Only a region that already exists gets the new value, and the host's own
            // RegionContext.GetObservableContext value is not set. Prism sets that observable
            // value, and a region behaviour copies it into the region's Context.
            IRegion region = RegionHosts.GetRegion(element);
            if (region != null)
            {
                region.Context = args.NewValue;
            }
        }

        public IRegionManager CreateRegionManager()
        {
            return new RegionManager();
        }

        public IRegionManager AddToRegion(string regionName, object view)
        {
            if (!Regions.ContainsRegionWithName(regionName))
            {
                throw new ArgumentException(string.Format("This RegionManager does not contain a Region with this name '{0}'.", regionName), "regionName");
            }
            IRegion region = Regions[regionName];
            return region.Add(view);
        }

        public IRegionManager RegisterViewWithRegion(string regionName, Type viewType)
        {
            return RegisterViewWithRegion(regionName, () => ServiceLocator.Current.GetInstance(viewType));
        }

        /// <summary>The view is created and added when the region appears, or now when it is there already.</summary>
        public IRegionManager RegisterViewWithRegion(string regionName, Func<object> getContentDelegate)
        {
            List<Func<object>> creators;
            if (!registeredViews.TryGetValue(regionName, out creators))
            {
                creators = new List<Func<object>>();
                registeredViews[regionName] = creators;
            }
            creators.Add(getContentDelegate);
            IRegion region = regionCollection.GetRegionByName(regionName);
            if (region != null)
            {
                region.Add(getContentDelegate());
            }
            return this;
        }

        private void RegionCollection_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            if (e.Action != NotifyCollectionChangedAction.Add)
            {
                return;
            }
            foreach (IRegion region in e.NewItems)
            {
                List<Func<object>> creators;
                // A region that already has a view gets no registered views. Prism's auto-populate
                // behaviour adds them whether or not the region has views.
                if (region.Views.GetEnumerator().MoveNext() || !registeredViews.TryGetValue(region.Name, out creators))
                {
                    continue;
                }
                foreach (Func<object> creator in creators)
                {
                    region.Add(creator());
                }
            }
        }

        public void RequestNavigate(string regionName, Uri source)
        {
            RequestNavigate(regionName, source, nr => { }, null);
        }

        public void RequestNavigate(string regionName, Uri source, Action<NavigationResult> navigationCallback)
        {
            RequestNavigate(regionName, source, navigationCallback, null);
        }

        public void RequestNavigate(string regionName, string source)
        {
            RequestNavigate(regionName, new Uri(source, UriKind.RelativeOrAbsolute), nr => { }, null);
        }

        public void RequestNavigate(string regionName, string source, Action<NavigationResult> navigationCallback)
        {
            RequestNavigate(regionName, new Uri(source, UriKind.RelativeOrAbsolute), navigationCallback, null);
        }

        public void RequestNavigate(string regionName, Uri target, NavigationParameters navigationParameters)
        {
            RequestNavigate(regionName, target, nr => { }, navigationParameters);
        }

        public void RequestNavigate(string regionName, string target, NavigationParameters navigationParameters)
        {
            RequestNavigate(regionName, new Uri(target, UriKind.RelativeOrAbsolute), nr => { }, navigationParameters);
        }

        public void RequestNavigate(string regionName, string target, Action<NavigationResult> navigationCallback, NavigationParameters navigationParameters)
        {
            RequestNavigate(regionName, new Uri(target, UriKind.RelativeOrAbsolute), navigationCallback, navigationParameters);
        }

        /// <summary>A region that isn't there (yet) gives the callback a false result, as in Prism.</summary>
        public void RequestNavigate(string regionName, Uri target, Action<NavigationResult> navigationCallback, NavigationParameters navigationParameters)
        {
            if (navigationCallback == null)
            {
                throw new ArgumentNullException("navigationCallback");
            }
            if (Regions.ContainsRegionWithName(regionName))
            {
                Regions[regionName].RequestNavigate(target, navigationCallback, navigationParameters);
            }
            else
            {
                navigationCallback(new NavigationResult(new NavigationContext(null, target, navigationParameters), false));
            }
        }
    }
}
