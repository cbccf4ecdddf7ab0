// Stand-in for Prism 5: Microsoft.Practices.Prism.Regions.AllActiveRegion, a region whose views are all active
// (items controls): a view is active once added.
using System;

namespace Microsoft.Practices.Prism.Regions
{
    public class AllActiveRegion : Region
    {
        public override IRegionManager Add(object view, string viewName, bool createRegionManagerScope)
        {
            IRegionManager manager = base.Add(view, viewName, createRegionManagerScope);
            Activate(view);
            return manager;
        }

        public override void Deactivate(object view)
        {
            throw new InvalidOperationException("Deactivation is not possible in this type of region.");
        }
    }
}
