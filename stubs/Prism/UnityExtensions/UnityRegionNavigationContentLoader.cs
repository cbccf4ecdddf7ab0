// Stand-in for Prism 5: Microsoft.Practices.Prism.UnityExtensions.Regions.UnityRegionNavigationContentLoader: a view
// registered in the container as `object` under the navigation name (RegisterType<object, View>("Name")) is found
// in the region by its registered type as well as by its type name.
using System;
using System.Collections.Generic;
using System.Linq;
using CommonServiceLocator;
using Microsoft.Practices.Prism.Regions;
using Unity;

namespace Microsoft.Practices.Prism.UnityExtensions.Regions
{
    public class UnityRegionNavigationContentLoader : RegionNavigationContentLoader
    {
        private readonly IUnityContainer container;

        public UnityRegionNavigationContentLoader(IServiceLocator serviceLocator, IUnityContainer container)
            : base(serviceLocator)
        {
            this.container = container;
        }

        protected override IEnumerable<object> GetCandidatesFromRegion(IRegion region, string candidateNavigationContract)
        {
            if (candidateNavigationContract == null || candidateNavigationContract.Equals(string.Empty))
            {
                throw new ArgumentNullException("candidateNavigationContract");
            }
            IEnumerable<object> contractCandidates = base.GetCandidatesFromRegion(region, candidateNavigationContract);
            if (!contractCandidates.Any())
            {
                var matchingRegistration = container.Registrations.Where(r => candidateNavigationContract.Equals(r.Name, StringComparison.Ordinal)).FirstOrDefault();
                if (matchingRegistration == null)
                {
                    return new object[0];
                }
                string typeCandidateName = matchingRegistration.MappedToType.FullName;
                contractCandidates = base.GetCandidatesFromRegion(region, typeCandidateName);
            }
            return contractCandidates;
        }
    }
}
