using System.Collections.Generic;
using System.Linq;
using System.Xml;
using ArchitectureLayer.Architecture;
using ArchitectureLayer.Architecture.Attributes;
using ArchitectureLayer.Services;
using ParametersManager.Architecture;
using RENLAVO.FM.Architecture;
using ScopeGUI.Architecture.ScopeModel;
using ScopeGUI.Services;

namespace ScopeGUI.Architecture
{
    /// <summary>
    /// The scope of a device: from its definition (BrickDefinition with the attributes DtmId,
    /// UsedDevices, Channels, TracesPerChannel, EditAttribute, CaptionAttributes and FunctionsModel,
    /// the functions model of the scope's menu; SlowScope and FastScope elements whose attributes
    /// name the capabilities they support and, as ChannelAttribute, the attribute that marks the
    /// parameters their channels may record; a Triggers element whose attributes list the
    /// StandardConditions, ExpertConditions, Modes, ConditionTypes and ConditionLinks) it builds the
    /// scope configuration and the services the scope controllers take from Services. It owns the
    /// services of the scope's functions, which run the calls of the controller its faceplate made.
    /// </summary>
    public class ScopeGUIBrick : Brick, IServiceOwner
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

        /// <summary>The functions model that holds the states of the scope's menu.</summary>
        public string FunctionsModelId
        {
            get { return Attribute("FunctionsModel", devicesTreeParametersManagerPort?.BrickId + "Functions"); }
        }

        /// <summary>The controller of the scope's faceplate while one is open, which the scope's functions run on.</summary>
        public ScopeGUI.Controller.ScopeController Controller { get; set; }

        protected override void Loading(XmlDocument architectureElementConfiguration)
        {
            definition = architectureElementConfiguration?.DocumentElement;
        }

        protected override void Initializing()
        {
            string[] captions = Attribute("CaptionAttributes", string.Empty).Split(',');
            DeviceScopeAttributeMapping mapping = new DeviceScopeAttributeMapping { EditParamAttribName = Attribute("EditAttribute", "Value"), CaptionAttribNames = captions,
                SlowScopeAttribName = ElementAttribute("SlowScope", "ChannelAttribute"), FastScopeAttribName = ElementAttribute("FastScope", "ChannelAttribute") };
            Utility.AttributeMapping = mapping;
            Services.AddService(mapping);
            ScopeConfiguration configuration = new ScopeConfiguration(Attribute("DtmId", string.Empty), Attribute("UsedDevices", string.Empty),
                int.Parse(Attribute("Channels", "4")), int.Parse(Attribute("TracesPerChannel", "4")), TriggerList("StandardConditions"), TriggerList("ExpertConditions"));
            configuration.FmkTriggerModeList.AddRange(TriggerList("Modes").Select(id => new ScopeCommon.EnumDataObject(id, id)));
            configuration.FmkTriggerConditionTypeList.AddRange(TriggerList("ConditionTypes").Select(id => new ScopeCommon.EnumDataObject(id, id)));
            configuration.FmkTriggerMultiConditionLinksList.AddRange(TriggerList("ConditionLinks").Select(id => new ScopeCommon.EnumDataObject(id, id)));
            Services.AddService<IScopeConfiguration>(configuration);
            Services.AddService<IDeviceParameterService>(new DeviceParameterService(devicesTreeParametersManagerPort?.GetModel("DeviceParameters"),
                Capabilities("SlowScope"), Capabilities("FastScope")));
            Services.AddService(new ScopeParameterManagerService());
            foreach (string functionId in ScopeFunctionService.Calls.Keys)
            {
                kernel.ServicesManager.RegisterService(new ScopeFunctionService(functionId, this));
            }
        }

        /// <summary>The comma separated ids the attribute of the definition's Triggers element lists.</summary>
        private string[] TriggerList(string name)
        {
            return ElementAttribute("Triggers", name)?.Split(',') ?? new string[0];
        }

        /// <summary>The attribute of the definition's element, null when it has none.</summary>
        private string ElementAttribute(string element, string name)
        {
            string value = definition?[element]?.GetAttribute(name);
            return string.IsNullOrEmpty(value) ? null : value;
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
