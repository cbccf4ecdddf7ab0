// Stand-in for Prism 5: Microsoft.Practices.Prism.Regions.SingleActiveRegion, a region with at most one active view
// (content controls, selectors): activating a view deactivates the one before.
using System.Linq;

namespace Microsoft.Practices.Prism.Regions
{
    public class SingleActiveRegion : Region
    {
        public override void Activate(object view)
        {
            object currentActiveView = ActiveViews.FirstOrDefault();
            if (currentActiveView != null && currentActiveView != view && Views.Contains(currentActiveView))
            {
                Deactivate(currentActiveView);
            }
            base.Activate(view);
        }
    }
}
