// Stand-in for Prism 5: the region collection of a RegionManager. Looking a region up first brings the regions
// declared in XAML up to date (RegionManager.UpdateRegions), as Prism does.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Globalization;
using System.Linq;

namespace Microsoft.Practices.Prism.Regions
{
    internal class RegionCollection : IRegionCollection
    {
        private readonly IRegionManager regionManager;
        private readonly List<IRegion> regions = new List<IRegion>();

        public RegionCollection(IRegionManager regionManager)
        {
            this.regionManager = regionManager;
        }

        public event NotifyCollectionChangedEventHandler CollectionChanged;

        public IRegion this[string regionName]
        {
            get
            {
                RegionManager.UpdateRegions();
                IRegion region = GetRegionByName(regionName);
                if (region == null)
                {
                    throw new KeyNotFoundException(string.Format(CultureInfo.CurrentUICulture,
                        "The region manager does not contain the {0} region.", regionName));
                }
                return region;
            }
        }

        /// <summary>
        /// Regions declared in XAML are not brought up to date here before the name checks. Prism's
        /// Add calls RegionManager.UpdateRegions first.
        /// </summary>
        public void Add(IRegion region)
        {
            if (region == null)
            {
                throw new ArgumentNullException("region");
            }
            if (region.Name == null)
            {
                throw new InvalidOperationException("The Region Name property cannot be null or empty.");
            }
            if (GetRegionByName(region.Name) != null)
            {
                throw new ArgumentException(string.Format(CultureInfo.InvariantCulture,
                    "Region with the given name is already registered: {0}", region.Name));
            }
            regions.Add(region);
            region.RegionManager = regionManager;
            OnCollectionChanged(new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Add, region, regions.Count - 1));
        }

        /// <summary>
        /// This Remove also skips RegionManager.UpdateRegions. Prism's Remove calls it before
        /// looking the name up.
        /// </summary>
        public bool Remove(string regionName)
        {
            IRegion region = GetRegionByName(regionName);
            if (region == null)
            {
                return false;
            }
            int index = regions.IndexOf(region);
            regions.Remove(region);
            region.RegionManager = null;
            OnCollectionChanged(new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Remove, region, index));
            return true;
        }

        public bool ContainsRegionWithName(string regionName)
        {
            RegionManager.UpdateRegions();
            return GetRegionByName(regionName) != null;
        }

        internal IRegion GetRegionByName(string regionName)
        {
            return regions.FirstOrDefault(r => r.Name == regionName);
        }

        public IEnumerator<IRegion> GetEnumerator()
        {
            RegionManager.UpdateRegions();
            return regions.ToList().GetEnumerator();
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }

        private void OnCollectionChanged(NotifyCollectionChangedEventArgs e)
        {
            NotifyCollectionChangedEventHandler handler = CollectionChanged;
            if (handler != null)
            {
                handler(this, e);
            }
        }
    }
}
