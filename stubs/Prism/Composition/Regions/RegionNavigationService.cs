// Stand-in for Prism 5: Microsoft.Practices.Prism.Regions.RegionNavigationService: asks each active view and view
// model that confirms navigation (IConfirmNavigationRequest) in turn, tells the active ones OnNavigatedFrom, loads
// and activates the target, tells it OnNavigatedTo, then calls back and raises Navigated (or NavigationFailed).
using System;
using System.Linq;

namespace Microsoft.Practices.Prism.Regions
{
    /// <summary>
    /// Prism's service also takes a navigation journal, exposes it as Journal and records each
    /// successful navigation in it; this stub has no journal, so a successful navigation leaves no
    /// back or forward history.
    /// </summary>
    public class RegionNavigationService : IRegionNavigationService
    {
        private readonly IRegionNavigationContentLoader regionNavigationContentLoader;
        private NavigationContext currentNavigationContext;

        public RegionNavigationService(IRegionNavigationContentLoader regionNavigationContentLoader)
        {
            if (regionNavigationContentLoader == null)
            {
                throw new ArgumentNullException("regionNavigationContentLoader");
            }
            this.regionNavigationContentLoader = regionNavigationContentLoader;
        }

        public IRegion Region { get; set; }

        public event EventHandler<RegionNavigationEventArgs> Navigating;

        public event EventHandler<RegionNavigationEventArgs> Navigated;

        public event EventHandler<RegionNavigationFailedEventArgs> NavigationFailed;

        public void RequestNavigate(Uri target, Action<NavigationResult> navigationCallback)
        {
            RequestNavigate(target, navigationCallback, null);
        }

        public void RequestNavigate(Uri target, Action<NavigationResult> navigationCallback, NavigationParameters navigationParameters)
        {
            if (navigationCallback == null)
            {
                throw new ArgumentNullException("navigationCallback");
            }
            try
            {
                if (target == null)
                {
                    throw new ArgumentNullException("target");
                }
                currentNavigationContext = new NavigationContext(this, target, navigationParameters);
                RaiseNavigating(currentNavigationContext);
                // A null Region fails here with a NullReferenceException, which the catch below
                // turns into a failed result; Prism checks Region first and reports an
                // InvalidOperationException instead.
                RequestCanNavigateFrom(currentNavigationContext, navigationCallback, Region.ActiveViews.ToArray(), 0, false);
            }
            catch (Exception e)
            {
                NotifyNavigationFailed(new NavigationContext(this, target, navigationParameters), navigationCallback, e);
            }
        }

        /// <summary>Views first, then each view's view model; each confirmer answers through the continuation.</summary>
        private void RequestCanNavigateFrom(NavigationContext navigationContext, Action<NavigationResult> navigationCallback,
            object[] activeViews, int index, bool viewModelAsked)
        {
            if (index >= activeViews.Length)
            {
                ExecuteNavigation(navigationContext, activeViews, navigationCallback);
                return;
            }
            object view = activeViews[index];
            object confirmerSource = viewModelAsked ? ViewAndViewModel.GetDataContext(view) : view;
            IConfirmNavigationRequest confirmer = confirmerSource as IConfirmNavigationRequest;
            if (viewModelAsked && ReferenceEquals(confirmerSource, view))
            {
                confirmer = null;
            }
            Action next = () =>
            {
                if (viewModelAsked)
                {
                    RequestCanNavigateFrom(navigationContext, navigationCallback, activeViews, index + 1, false);
                }
                else
                {
                    RequestCanNavigateFrom(navigationContext, navigationCallback, activeViews, index, true);
                }
            };
            if (confirmer == null)
            {
                next();
                return;
            }
            confirmer.ConfirmNavigationRequest(navigationContext, canNavigate =>
            {
                if (navigationContext == currentNavigationContext && canNavigate)
                {
                    try
                    {
                        next();
                    }
                    catch (Exception e)
                    {
                        NotifyNavigationFailed(navigationContext, navigationCallback, e);
                    }
                }
                else
                {
                    NotifyNavigationFailed(navigationContext, navigationCallback, null);
                }
            });
        }

        private void ExecuteNavigation(NavigationContext navigationContext, object[] activeViews, Action<NavigationResult> navigationCallback)
        {
            foreach (object activeView in activeViews)
            {
                ViewAndViewModel.Action<INavigationAware>(activeView, navigationAware => navigationAware.OnNavigatedFrom(navigationContext));
            }
            object view = regionNavigationContentLoader.LoadContent(Region, navigationContext);
            Region.Activate(view);
            ViewAndViewModel.Action<INavigationAware>(view, navigationAware => navigationAware.OnNavigatedTo(navigationContext));
            navigationCallback(new NavigationResult(navigationContext, true));
            RaiseNavigated(navigationContext);
        }

        private void NotifyNavigationFailed(NavigationContext navigationContext, Action<NavigationResult> navigationCallback, Exception e)
        {
            NavigationResult result = e != null ? new NavigationResult(navigationContext, e) : new NavigationResult(navigationContext, false);
            navigationCallback(result);
            EventHandler<RegionNavigationFailedEventArgs> handler = NavigationFailed;
            if (handler != null)
            {
                handler(this, new RegionNavigationFailedEventArgs(navigationContext, e));
            }
        }

        private void RaiseNavigating(NavigationContext navigationContext)
        {
            EventHandler<RegionNavigationEventArgs> handler = Navigating;
            if (handler != null)
            {
                handler(this, new RegionNavigationEventArgs(navigationContext));
            }
        }

        private void RaiseNavigated(NavigationContext navigationContext)
        {
            EventHandler<RegionNavigationEventArgs> handler = Navigated;
            if (handler != null)
            {
                handler(this, new RegionNavigationEventArgs(navigationContext));
            }
        }
    }
}
