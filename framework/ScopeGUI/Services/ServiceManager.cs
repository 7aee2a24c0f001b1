using System;
using System.Collections.Generic;

namespace ScopeGUI.Services
{
    /// <summary>The scope's services, one instance for each type it is asked under.</summary>
    public class ServiceManager
    {
        private readonly Dictionary<Type, object> services = new Dictionary<Type, object>();

        public void AddService<T>(T service)
        {
            services[typeof(T)] = service;
        }

        /// <summary>The service registered under the type, null when there is none.</summary>
        public T GetService<T>()
        {
            object service;
            return services.TryGetValue(typeof(T), out service) ? (T)service : default(T);
        }
    }
}
