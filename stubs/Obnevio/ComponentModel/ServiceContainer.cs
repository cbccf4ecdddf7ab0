// Stands in for the maker's general library: Obnevio.ComponentModel.ServiceContainer, services by type,
// asking a parent provider for what it does not hold.
using System;
using System.Collections.Generic;

namespace Obnevio.ComponentModel
{
    public class ServiceContainer : IServiceProvider
    {
        private readonly IServiceProvider parent;
        private readonly Dictionary<Type, object> services = new Dictionary<Type, object>();

        public ServiceContainer(IServiceProvider parent)
        {
            this.parent = parent;
        }

        public void AddService(Type serviceType, object service)
        {
            services[serviceType] = service;
        }

        public void RemoveService(Type serviceType)
        {
            services.Remove(serviceType);
        }

        public object GetService(Type serviceType)
        {
            object service;
            if (services.TryGetValue(serviceType, out service))
            {
                return service;
            }
            return parent == null ? null : parent.GetService(serviceType);
        }
    }
}
