using ArchitectureLayer.Architecture;

namespace ArchitectureLayer.Services
{
    /// <summary>
    /// Base of every service: an id, unique among the services of one owner, and the owner the
    /// service works for. The services manager sets the kernel when it registers the service.
    /// </summary>
    public abstract class Service
    {
        /// <summary>The kernel of the owner; the services manager fills it if the owner had none yet.</summary>
        protected internal IKernel kernel;

        /// <summary>The kernel the service runs in, as the services read it.</summary>
        protected IKernel Kernel => kernel;

        /// <summary>Whether the service asks for an authorization before it runs; a service that needs none clears it.</summary>
        protected internal bool checkAuthorization = true;

        protected Service(string serviceId, IServiceOwner serviceOwner)
        {
            Id = serviceId;
            ServiceOwner = serviceOwner;
            kernel = serviceOwner?.Kernel;
        }

        /// <summary>A derived service may take another id in its constructor, before it is registered.</summary>
        public string Id { get; protected set; }

        public IServiceOwner ServiceOwner { get; private set; }
    }
}
