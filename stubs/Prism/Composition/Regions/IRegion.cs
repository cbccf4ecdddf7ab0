// Stand-in for Prism 5: Microsoft.Practices.Prism.Regions.IRegion, a named place in the UI that holds views, some of
// them active, and navigates between them.
using System;
using System.ComponentModel;

namespace Microsoft.Practices.Prism.Regions
{
    public interface IRegion : INotifyPropertyChanged
    {
        string Name { get; set; }

        IViewsCollection Views { get; }

        IViewsCollection ActiveViews { get; }

        object Context { get; set; }

        IRegionManager RegionManager { get; set; }

        IRegionNavigationService NavigationService { get; set; }

        IRegionManager Add(object view);

        IRegionManager Add(object view, string viewName);

        IRegionManager Add(object view, string viewName, bool createRegionManagerScope);

        void Remove(object view);

        void Activate(object view);

        void Deactivate(object view);

        object GetView(string viewName);

        void RequestNavigate(Uri target, Action<NavigationResult> navigationCallback);

        void RequestNavigate(Uri target, Action<NavigationResult> navigationCallback, NavigationParameters navigationParameters);
    }
}
