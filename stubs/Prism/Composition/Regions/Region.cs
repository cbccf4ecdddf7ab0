// Stand-in for Prism 5: Microsoft.Practices.Prism.Regions.Region, the views of one region and which of them are
// active. Activation sets IActiveAware.IsActive on the view and its view model; deactivation clears it and removes
// the view when it (or its view model) says KeepAlive false; each view gets the region's context and manager.
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Globalization;
using System.Linq;
using System.Windows;
using CommonServiceLocator;

namespace Microsoft.Practices.Prism.Regions
{
    public class Region : IRegion
    {
        private readonly ObservableCollection<object> views = new ObservableCollection<object>();
        private readonly ObservableCollection<object> activeViews = new ObservableCollection<object>();
        private readonly Dictionary<object, string> viewNames = new Dictionary<object, string>();
        private readonly ViewsCollection viewsCollection;
        private readonly ViewsCollection activeViewsCollection;
        private string name;
        private object context;
        private IRegionManager regionManager;
        private IRegionNavigationService navigationService;

        public Region()
        {
            viewsCollection = new ViewsCollection(views);
            activeViewsCollection = new ViewsCollection(activeViews);
        }

        public event PropertyChangedEventHandler PropertyChanged;

        public string Name
        {
            get { return name; }
            set
            {
                if (name != null && name != value)
                {
                    throw new InvalidOperationException(string.Format(CultureInfo.CurrentCulture,
                        "Cannot change the region name once it is set. The current region name is '{0}'.", name));
                }
                name = value;
                OnPropertyChanged("Name");
            }
        }

        public virtual IViewsCollection Views
        {
            get { return viewsCollection; }
        }

        public virtual IViewsCollection ActiveViews
        {
            get { return activeViewsCollection; }
        }

        /// <summary>Handed on to each view's RegionContext (RegionContext.GetObservableContext).</summary>
        public object Context
        {
            get { return context; }
            set
            {
                if (context != value)
                {
                    context = value;
                    foreach (object view in views)
                    {
                        SetViewContext(view);
                    }
                    OnPropertyChanged("Context");
                }
            }
        }

        public IRegionManager RegionManager
        {
            get { return regionManager; }
            set
            {
                if (regionManager != value)
                {
                    regionManager = value;
                    OnPropertyChanged("RegionManager");
                }
            }
        }

        public IRegionNavigationService NavigationService
        {
            get
            {
                if (navigationService == null)
                {
                    navigationService = ServiceLocator.Current.GetInstance<IRegionNavigationService>();
                    navigationService.Region = this;
                }
                return navigationService;
            }
            set
            {
                navigationService = value;
            }
        }

        public IRegionManager Add(object view)
        {
            return Add(view, null, false);
        }

        public IRegionManager Add(object view, string viewName)
        {
            if (string.IsNullOrEmpty(viewName))
            {
                throw new ArgumentException("The provided String argument viewName must not be null or empty.", "viewName");
            }
            return Add(view, viewName, false);
        }

        public virtual IRegionManager Add(object view, string viewName, bool createRegionManagerScope)
        {
            IRegionManager manager = createRegionManagerScope ? RegionManager.CreateRegionManager() : RegionManager;
            if (views.Contains(view))
            {
                throw new InvalidOperationException("View already exists in region.");
            }
            if (!string.IsNullOrEmpty(viewName))
            {
                if (viewNames.ContainsValue(viewName))
                {
                    throw new InvalidOperationException(string.Format(CultureInfo.CurrentCulture,
                        "View with name '{0}' already exists in the region.", viewName));
                }
                viewNames[view] = viewName;
            }
            DependencyObject dependencyObject = view as DependencyObject;
            if (dependencyObject != null)
            {
                Regions.RegionManager.SetRegionManager(dependencyObject, manager);
            }
            SetViewContext(view);
            views.Add(view);
            return manager;
        }

        public virtual void Remove(object view)
        {
            if (!views.Contains(view))
            {
                throw new ArgumentException("The region does not contain the specified view.", "view");
            }
            if (activeViews.Contains(view))
            {
                activeViews.Remove(view);
                ViewAndViewModel.Action<IActiveAware>(view, activeAware => activeAware.IsActive = false);
            }
            views.Remove(view);
            viewNames.Remove(view);
            DependencyObject dependencyObject = view as DependencyObject;
            if (dependencyObject != null)
            {
                // The attached manager is cleared even when Add gave the view a scoped manager
                // from CreateRegionManager. Prism clears it only when it is still the region's own
                // RegionManager, so a scoped manager stays on the view there.
                dependencyObject.ClearValue(Regions.RegionManager.RegionManagerProperty);
            }
            Regions.RegionManager.UpdateRegions();
        }

        public virtual void Activate(object view)
        {
            if (!views.Contains(view))
            {
                throw new ArgumentException("The region does not contain the specified view.", "view");
            }
            if (!activeViews.Contains(view))
            {
                activeViews.Add(view);
                ViewAndViewModel.Action<IActiveAware>(view, activeAware => activeAware.IsActive = true);
            }
        }

        public virtual void Deactivate(object view)
        {
            if (!views.Contains(view))
            {
                throw new ArgumentException("The region does not contain the specified view.", "view");
            }
            if (activeViews.Contains(view))
            {
                activeViews.Remove(view);
                ViewAndViewModel.Action<IActiveAware>(view, activeAware => activeAware.IsActive = false);
                if (!ViewAndViewModel.All<IRegionMemberLifetime>(view, lifetime => lifetime.KeepAlive))
                {
                    Remove(view);
                }
            }
        }

        public virtual object GetView(string viewName)
        {
            if (string.IsNullOrEmpty(viewName))
            {
                throw new ArgumentException("The provided String argument viewName must not be null or empty.", "viewName");
            }
            return viewNames.Where(entry => entry.Value == viewName).Select(entry => entry.Key).FirstOrDefault();
        }

        public void RequestNavigate(Uri target, Action<NavigationResult> navigationCallback)
        {
            RequestNavigate(target, navigationCallback, null);
        }

        public void RequestNavigate(Uri target, Action<NavigationResult> navigationCallback, NavigationParameters navigationParameters)
        {
            NavigationService.RequestNavigate(target, navigationCallback, navigationParameters);
        }

        private void SetViewContext(object view)
        {
            DependencyObject dependencyObject = view as DependencyObject;
            if (dependencyObject != null)
            {
                RegionContext.GetObservableContext(dependencyObject).Value = context;
            }
        }

        private void OnPropertyChanged(string propertyName)
        {
            PropertyChangedEventHandler handler = PropertyChanged;
            if (handler != null)
            {
                handler(this, new PropertyChangedEventArgs(propertyName));
            }
        }
    }
}
