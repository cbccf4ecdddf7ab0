// Stand-in for Prism 5: Microsoft.Practices.Prism.UnityExtensions.UnityServiceLocatorAdapter, the service locator
// (CommonServiceLocator) that Prism's own parts resolve through, over the Unity container.
using System;
using System.Collections.Generic;
using CommonServiceLocator;
using Unity;

namespace Microsoft.Practices.Prism.UnityExtensions
{
    public class UnityServiceLocatorAdapter : ServiceLocatorImplBase
    {
        private readonly IUnityContainer unityContainer;

        public UnityServiceLocatorAdapter(IUnityContainer unityContainer)
        {
            this.unityContainer = unityContainer;
        }

        protected override object DoGetInstance(Type serviceType, string key)
        {
            return unityContainer.Resolve(serviceType, key);
        }

        protected override IEnumerable<object> DoGetAllInstances(Type serviceType)
        {
            return unityContainer.ResolveAll(serviceType);
        }
    }
}
