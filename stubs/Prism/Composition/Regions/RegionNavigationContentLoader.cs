// Stand-in for Prism 5: Microsoft.Practices.Prism.Regions.RegionNavigationContentLoader: the target of a navigation
// is a view of the region whose type is named by the URI and which (with its view model) accepts to be the
// target; else a new one, made by the service locator under that name, added to the region.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using CommonServiceLocator;

namespace Microsoft.Practices.Prism.Regions
{
    public class RegionNavigationContentLoader : IRegionNavigationContentLoader
    {
        private readonly IServiceLocator serviceLocator;

        public RegionNavigationContentLoader(IServiceLocator serviceLocator)
        {
            this.serviceLocator = serviceLocator;
        }

        public object LoadContent(IRegion region, NavigationContext navigationContext)
        {
            if (region == null)
            {
                throw new ArgumentNullException("region");
            }
            if (navigationContext == null)
            {
                throw new ArgumentNullException("navigationContext");
            }
            string candidateTargetContract = GetContractFromNavigationContext(navigationContext);
            IEnumerable<object> candidates = GetCandidatesFromRegion(region, candidateTargetContract);
            object view = candidates.FirstOrDefault(candidate =>
                ViewAndViewModel.All<INavigationAware>(candidate, navigationAware => navigationAware.IsNavigationTarget(navigationContext)));
            if (view != null)
            {
                return view;
            }
            view = CreateNewRegionItem(candidateTargetContract);
            region.Add(view);
            return view;
        }

        protected virtual object CreateNewRegionItem(string candidateTargetContract)
        {
            try
            {
                return serviceLocator.GetInstance<object>(candidateTargetContract);
            }
            catch (ActivationException e)
            {
                throw new InvalidOperationException(string.Format(CultureInfo.CurrentCulture,
                    "Cannot create navigation target '{0}'.", candidateTargetContract), e);
            }
        }

        protected virtual string GetContractFromNavigationContext(NavigationContext navigationContext)
        {
            string original = navigationContext.Uri.IsAbsoluteUri ? navigationContext.Uri.AbsolutePath : navigationContext.Uri.OriginalString;
            int query = original.IndexOf('?');
            if (query >= 0)
            {
                original = original.Substring(0, query);
            }
            // The path is unescaped before matching, so a relative target "My%20View" gives "My
            // View". Prism 5 matches against the still-escaped absolute path.
            string contract = Uri.UnescapeDataString(original.TrimStart('/'));
            if (string.IsNullOrEmpty(contract))
            {
                throw new ArgumentException("The navigation target has no view name.", "navigationContext");
            }
            return contract;
        }

        protected virtual IEnumerable<object> GetCandidatesFromRegion(IRegion region, string candidateNavigationContract)
        {
            return region.Views.Where(v =>
                string.Equals(v.GetType().Name, candidateNavigationContract, StringComparison.Ordinal) ||
                string.Equals(v.GetType().FullName, candidateNavigationContract, StringComparison.Ordinal));
        }
    }
}
