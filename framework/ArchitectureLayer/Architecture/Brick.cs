using System.Collections.Generic;
using System.Xml;

namespace ArchitectureLayer.Architecture
{
    /// <summary>
    /// A piece of a module that the kernel creates from the modules configuration. The kernel
    /// drives its life: Loading (with its BrickDefinition), OnLoadContext, the binding of its
    /// consumed ports (PortInitialized), Initializing, LoadingData (saved data only), Start; and at the end Stop,
    /// BeforeRelease, PortReleasing, Releasing. Saving writes its data into the saved document.
    /// </summary>
    public abstract class Brick : IArchitectureElement
    {
        /// <summary>The kernel that loaded the brick; null until the brick is attached.</summary>
        protected internal IKernel kernel;

        public IKernel Kernel
        {
            get { return kernel; }
        }

        public string Id { get; private set; }

        public string ModuleId { get; private set; }

        public string FullId
        {
            get { return (kernel != null ? kernel.DomainId : string.Empty) + "#" + ModuleId + "#" + Id; }
        }

        internal void Attach(IKernel owningKernel, string moduleId, string id)
        {
            kernel = owningKernel;
            ModuleId = moduleId;
            Id = id;
        }

        internal void Load(XmlDocument architectureElementConfiguration)
        {
            Loading(architectureElementConfiguration);
        }

        internal void LoadContext(XmlElement elementContext)
        {
            OnLoadContext(elementContext);
        }

        internal void ConnectPort(string consumedPortId, IFunctionalPort port)
        {
            PortInitialized(consumedPortId, port);
        }

        internal void Initialize()
        {
            Initializing();
        }

        internal void LoadData(XmlElement dataElement)
        {
            LoadingData(dataElement);
        }

        internal void Save(XmlElement savedDataElement)
        {
            Saving(savedDataElement);
        }

        internal void DisconnectPort(string consumedPortId, IFunctionalPort port)
        {
            PortReleasing(consumedPortId, port);
        }

        internal void Release()
        {
            Releasing();
        }

        internal void NotifyRemoteDomainAdded(string domainId, List<string> informations)
        {
            RemoteDomainAdded(domainId, informations);
        }

        internal void NotifyRemoteDomainRemoved(string domainId)
        {
            RemoteDomainRemoved(domainId);
        }

        internal void NotifyDomainInformationsListChanged(string domainId, List<string> added, List<string> removed)
        {
            DomainInformationsListChanged(domainId, added, removed);
        }

        /// <summary>First call: the brick creates its provided ports. The configuration is null when the module names none.</summary>
        protected abstract void Loading(XmlDocument architectureElementConfiguration);

        /// <summary>Called after Loading with the brick's Context element, or null.</summary>
        protected abstract void OnLoadContext(XmlElement elementContext);

        /// <summary>Called once the consumed ports are bound.</summary>
        protected abstract void Initializing();

        /// <summary>Called with the data the brick saved last time; not called when there is none.</summary>
        protected abstract void LoadingData(XmlElement dataElement);

        protected abstract void Saving(XmlElement savedDataElement);

        protected abstract void Releasing();

        protected abstract void PortInitialized(string consumedPortId, IFunctionalPort initializedFunctionalPort);

        protected abstract void PortReleasing(string consumedPortId, IFunctionalPort releasingFunctionalPort);

        protected abstract void DomainInformationsListChanged(string domainId, List<string> addedInformations, List<string> removedInformations);

        protected abstract void RemoteDomainAdded(string addedRemoteDomainId, List<string> addedRemoteDomainInformationsList);

        protected abstract void RemoteDomainRemoved(string removedRemoteDomainId);

        public abstract void BeforeRelease();

        public abstract void Start();

        public abstract void Stop();
    }
}
