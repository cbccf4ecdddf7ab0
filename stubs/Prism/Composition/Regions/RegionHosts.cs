// Stand-in for Prism 5's region adapters and its delayed-creation and registration behaviours: a XAML element with
// RegionManager.RegionName gets a region (ContentControl: one active view as its content; Selector: the views as
// items, the selected one active; ItemsControl: all views as items), registered with the region manager found by
// walking up from it, once there is one (on Loaded and on each RegionManager.UpdateRegions). An update during an
// update (a view created for one region looking another up) updates the hosts not done yet, as Prism's does.
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Globalization;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Media;
using System.Windows.Media.Media3D;

namespace Microsoft.Practices.Prism.Regions
{
    internal static class RegionHosts
    {
        private static readonly DependencyProperty HostedRegionProperty =
            DependencyProperty.RegisterAttached("HostedRegion", typeof(IRegion), typeof(RegionHosts), null);

        public static IRegion GetRegion(DependencyObject host)
        {
            return (IRegion)host.GetValue(HostedRegionProperty);
        }

        public static void Track(DependencyObject host, List<WeakReference> hosts)
        {
            lock (hosts)
            {
                if (!hosts.Any(reference => reference.Target == host))
                {
                    hosts.Add(new WeakReference(host));
                    FrameworkElement element = host as FrameworkElement;
                    if (element != null)
                    {
                        element.Loaded += (sender, e) => RegionManager.UpdateRegions();
                    }
                }
            }
            Update(hosts);
        }

        /// <summary>Hosts of another thread are left for that thread's next update, as in Prism.</summary>
        public static void Update(List<WeakReference> hosts)
        {
            lock (hosts)
            {
                hosts.RemoveAll(reference => !reference.IsAlive);
                foreach (WeakReference reference in hosts.ToArray())
                {
                    DependencyObject host = reference.Target as DependencyObject;
                    if (host != null && host.CheckAccess())
                    {
                        UpdateHost(host);
                    }
                }
            }
        }

        private static void UpdateHost(DependencyObject host)
        {
            string regionName = RegionManager.GetRegionName(host);
            IRegion region = GetRegion(host);
            IRegionManager manager = FindRegionManager(host);
            if (region != null && region.RegionManager != null && region.RegionManager != manager)
            {
                region.RegionManager.Regions.Remove(region.Name);
            }
            if (manager == null || string.IsNullOrEmpty(regionName) || (region != null && region.RegionManager == manager))
            {
                return;
            }
            if (region == null)
            {
                region = CreateRegion(host, regionName);
                host.SetValue(HostedRegionProperty, region);
            }
            manager.Regions.Add(region);
        }

        private static IRegionManager FindRegionManager(DependencyObject element)
        {
            while (element != null)
            {
                IRegionManager manager = RegionManager.GetRegionManager(element);
                if (manager != null)
                {
                    return manager;
                }
                DependencyObject parent = LogicalTreeHelper.GetParent(element);
                if (parent == null && (element is Visual || element is Visual3D))
                {
                    parent = VisualTreeHelper.GetParent(element);
                }
                if (parent == null && element is FrameworkElement)
                {
                    parent = ((FrameworkElement)element).TemplatedParent;
                }
                element = parent;
            }
            return null;
        }

        private static IRegion CreateRegion(DependencyObject host, string regionName)
        {
            Region region;
            Selector selector = host as Selector;
            ItemsControl itemsControl = host as ItemsControl;
            ContentControl contentControl = host as ContentControl;
            if (selector != null)
            {
                region = new SingleActiveRegion { Name = regionName };
                AdaptSelector(selector, region);
            }
            else if (itemsControl != null)
            {
                region = new AllActiveRegion { Name = regionName };
                // Items already in the ItemsControl are not moved into the region, and an
                // ItemsSource that is already set is not rejected. Prism throws when ItemsSource
                // is set, and otherwise adds the existing items as views and clears Items. Here
                // WPF itself throws on this assignment if Items is not empty.
                itemsControl.ItemsSource = region.Views;
            }
            else if (contentControl != null)
            {
                region = new SingleActiveRegion { Name = regionName };
                // Content that is already set or bound is overwritten. Prism's ContentControl
                // adapter throws an InvalidOperationException in that case.
                AdaptContentControl(contentControl, region);
            }
            else
            {
                throw new KeyNotFoundException(string.Format(CultureInfo.CurrentCulture,
                    "No region adapter is registered for type {0} (region {1}).", host.GetType().Name, regionName));
            }
            region.Context = RegionManager.GetRegionContext(host);
            return region;
        }

        private static void AdaptContentControl(ContentControl host, Region region)
        {
            region.ActiveViews.CollectionChanged += (sender, e) => host.Content = region.ActiveViews.FirstOrDefault();
            region.Views.CollectionChanged += (sender, e) =>
            {
                if (e.Action == NotifyCollectionChangedAction.Add && !region.ActiveViews.Any())
                {
                    region.Activate(e.NewItems[0]);
                }
            };
        }

        private static void AdaptSelector(Selector host, Region region)
        {
            bool syncing = false;
            host.ItemsSource = region.Views;
            region.ActiveViews.CollectionChanged += (sender, e) =>
            {
                if (!syncing)
                {
                    syncing = true;
                    host.SelectedItem = region.ActiveViews.FirstOrDefault();
                    syncing = false;
                }
            };
            region.Views.CollectionChanged += (sender, e) =>
            {
                if (e.Action == NotifyCollectionChangedAction.Add && !region.ActiveViews.Any())
                {
                    region.Activate(e.NewItems[0]);
                }
            };
            host.SelectionChanged += (sender, e) =>
            {
                if (syncing || e.OriginalSource != host)
                {
                    return;
                }
                syncing = true;
                foreach (object item in e.AddedItems)
                {
                    if (region.Views.Contains(item))
                    {
                        region.Activate(item);
                    }
                }
                syncing = false;
            };
        }
    }
}
