using System;

namespace ArchitectureLayer.Services.Exceptions
{
    /// <summary>
    /// Thrown by the services manager when no service of the requested kind is registered under
    /// the id (for the given owner, when one is given).
    /// </summary>
    public class ServiceNotFoundException : Exception
    {
        public ServiceNotFoundException(string serviceId)
            : base("No service is registered under the id '" + serviceId + "'.")
        {
            ServiceId = serviceId;
        }

        public string ServiceId { get; private set; }
    }
}
