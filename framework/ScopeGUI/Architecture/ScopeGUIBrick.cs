using System.Collections.Generic;
using System.Xml;
using ArchitectureLayer.Architecture;
using ArchitectureLayer.Architecture.Attributes;
using ParametersManager.Architecture;
using RENLAVO.FM.Architecture;
using ScopeGUI.Architecture.ScopeModel;
using ScopeGUI.Services;

namespace ScopeGUI.Architecture
{
    /// <summary>
    /// The scope of a device: from its definition (BrickDefinition with the attributes DtmId,
    /// UsedDevices, Channels, TracesPerChannel, EditAttribute and CaptionAttributes, and SlowScope
    /// and FastScope elements whose attributes name the capabilities they support) it builds the
    /// scope configuration and the services the scope controllers take from Services.
    /// </summary>
    public class ScopeGUIBrick : Brick
    {
        [ConsumedPort("FunctionsProvider", InitializationRequired.No)]
        public IFunctionsProvider functionManager;

        [ConsumedPort("ParametersManager", InitializationRequired.No)]
        public ParametersManagerPort devicesTreeParametersManagerPort;

        private XmlElement definition;

        public IFunctionsProvider FunctionManager
        {
            get { return functionManager; }
        }

        public ServiceManager Services { get; } = new ServiceManager();

        protected override void Loading(XmlDocument architectureElementConfiguration)
        {
            definition = architectureElementConfiguration?.DocumentElement;
        }

        protected override void Initializing()
        {
            string[] captions = Attribute("CaptionAttributes", string.Empty).Split(',');
            DeviceScopeAttributeMapping mapping = new DeviceScopeAttributeMapping { EditParamAttribName = Attribute("EditAttribute", "Value"), CaptionAttribNames = captions };
            Utility.AttributeMapping = mapping;
            Services.AddService(mapping);
            Services.AddService<IScopeConfiguration>(new ScopeConfiguration(Attribute("DtmId", string.Empty), Attribute("UsedDevices", string.Empty),
                int.Parse(Attribute("Channels", "4")), int.Parse(Attribute("TracesPerChannel", "4")), new string[0], new string[0]));
            Services.AddService<IDeviceParameterService>(new DeviceParameterService(devicesTreeParametersManagerPort?.GetModel("DeviceParameters"),
                Capabilities("SlowScope"), Capabilities("FastScope")));
            Services.AddService(new ScopeParameterManagerService());
        }

        private string Attribute(string name, string defaultValue)
        {
            return definition != null && definition.HasAttribute(name) ? definition.GetAttribute(name) : defaultValue;
        }

        /// <summary>A scope the definition names supports its type and each capability its element sets to true.</summary>
        private ScopeCapabilities Capabilities(string scope)
        {
            XmlElement element = definition?[scope];
            ScopeCapabilities capabilities = new ScopeCapabilities { ScopeTypeSupported = element != null };
            for (int i = 0; element != null && i < element.Attributes.Count; i++)
            {
                typeof(ScopeCapabilities).GetProperty(element.Attributes[i].Name + "Supported")?.SetValue(capabilities, bool.Parse(element.Attributes[i].Value));
            }
            return capabilities;
        }

        protected override void OnLoadContext(XmlElement elementContext) { }

        protected override void LoadingData(XmlElement dataElement) { }

        protected override void Saving(XmlElement savedDataElement) { }

        protected override void Releasing() { }

        protected override void PortInitialized(string consumedPortId, IFunctionalPort initializedFunctionalPort) { }

        protected override void PortReleasing(string consumedPortId, IFunctionalPort releasingFunctionalPort) { }

        protected override void DomainInformationsListChanged(string domainId, List<string> addedInformations, List<string> removedInformations) { }

        protected override void RemoteDomainAdded(string addedRemoteDomainId, List<string> addedRemoteDomainInformationsList) { }

        protected override void RemoteDomainRemoved(string removedRemoteDomainId) { }

        public override void BeforeRelease() { }

        public override void Start() { }

        public override void Stop() { }
    }
}
