using System.Collections.Generic;
using System.Xml;
using ArchitectureLayer.Architecture;
using ArchitectureLayer.Architecture.Attributes;
using RENLAVO.FM.Architecture;

namespace DependenciesEngine
{
    /// <summary>
    /// Brick of the dependencies engine: it provides the "DependenciesEngine" port and consumes
    /// the functions provider whose function states the dependencies set.
    /// </summary>
    public class DependenciesEngineBrick : Brick
    {
        [ProvidedPort("DependenciesEngine")]
        public IDependenciesEngine dependenciesEngine;

        [ConsumedPort("FunctionsProvider", InitializationRequired.No)]
        public IFunctionsProvider functionsProvider;

        private DependenciesEnginePort port;

        protected override void Loading(XmlDocument architectureElementConfiguration)
        {
            port = new DependenciesEnginePort(this);
            dependenciesEngine = port;
        }

        protected override void PortInitialized(string consumedPortId, IFunctionalPort initializedFunctionalPort)
        {
            port.FunctionsProvider = initializedFunctionalPort as IFunctionsProvider;
        }

        protected override void PortReleasing(string consumedPortId, IFunctionalPort releasingFunctionalPort)
        {
            port.FunctionsProvider = null;
        }

        protected override void Releasing()
        {
            dependenciesEngine = null;
        }

        protected override void OnLoadContext(XmlElement elementContext)
        {
        }

        protected override void Initializing()
        {
        }

        protected override void LoadingData(XmlElement dataElement)
        {
        }

        protected override void Saving(XmlElement savedDataElement)
        {
        }

        protected override void DomainInformationsListChanged(string domainId, List<string> addedInformations, List<string> removedInformations)
        {
        }

        protected override void RemoteDomainAdded(string addedRemoteDomainId, List<string> addedRemoteDomainInformationsList)
        {
        }

        protected override void RemoteDomainRemoved(string removedRemoteDomainId)
        {
        }

        public override void BeforeRelease()
        {
        }

        public override void Start()
        {
        }

        public override void Stop()
        {
        }
    }
}
