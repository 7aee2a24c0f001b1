/*
 * Tree view presenter for a monitoring panel, built on TreeViewScreenBusinessPresenter. It fills
 * each supported module's panel configuration from sections named after RootConfigName.
 * InitializePresenter finds the first parameters manager brick that has an Environment model. It
 * subscribes to that brick's Synchronized attribute and pushes its state to the HMI. It also keeps
 * the device parameter model so GetLinkedParameter can resolve groups. TreatCurrentRequest answers
 * two GetInfoRqst ids and passes everything else to the base class.
 */
using CommonFmkBusinessLib.TreeViewScreen;
using KernelInterfaces.Techno;
using ParametersManager.Architecture;
using ParametersManager.Valorizations.Attributes;
using ParametersManager.Valorizations.Attributes.Enum;
using ParametersManager.Valorizations.Groups;
using ParametersManager.Valorizations.Model;
using System.Collections.Generic;
using System.Linq;
using UIMessagesLibrary.UISpecificMessages;

namespace GUIDeviceLibrary.Monitoring
{
    public class MonitoringPanelBusinessPresenter : TreeViewScreenBusinessPresenter
    {
        private const string EnvironmentModelid = "Environment";
        private const string DeviceParameterModelId = "DeviceParameters";
        private const string SynchronizationAttrPath = "MDL#Environment|CFG#States|CFG#ApplicativeStates|PRM#Synchronized|ATB#value";

        private IAttribute _synchronizedAttr;

        protected IModel DeviceModel { get; set; }

        /// <summary>
        /// Fills every configuration part for each supported module that has an entry; modules
        /// without one are skipped. Section names join the prefix and a suffix, for example
        /// Monitoring. plus Tabs gives Monitoring.Tabs.
        /// </summary>
        protected override void LoadPanelConfigurations()
        {
            foreach (string supportDevicesModule in SupportedDevicesAndModules)
            {
                if (TreeViewPanelConfigurations.ContainsKey(supportDevicesModule))
                {
                    TreeViewPanelConfigurations[supportDevicesModule].TreeViewScreenPanelConfiguration.RepresentationsSettings = GetRepresentationSettings(RootConfigName + "Representations", supportDevicesModule);
                    TreeViewPanelConfigurations[supportDevicesModule].TreeViewScreenPanelConfiguration.TabSettings = GetTabSettings(RootConfigName + "Tabs", supportDevicesModule);
                    TreeViewPanelConfigurations[supportDevicesModule].TreeViewScreenPanelConfiguration.TreeViewStylesSettings = GetStyleSettings(RootConfigName + "TreeViewStyles", supportDevicesModule);
                    TreeViewPanelConfigurations[supportDevicesModule].TreeViewScreenPanelConfiguration.TreeViewStructureTabLinks = GetTreeViewStructureTabLinks(RootConfigName + "TreeViewStructureTabLinks", supportDevicesModule);
                    IDictionary<string, IList<string>> nodesRepresentationAvailabilities;
                    // GetLinkSettings also returns, through the out parameter, which
                    // representations each node allows; it is stored next to the links.
                    TreeViewPanelConfigurations[supportDevicesModule].TreeViewScreenPanelConfiguration.LinksSettings = GetLinkSettings(RootConfigName + "Links", supportDevicesModule, out nodesRepresentationAvailabilities);
                    TreeViewPanelConfigurations[supportDevicesModule].TreeViewScreenPanelConfiguration.NodesRepresentationAvailabilities = nodesRepresentationAvailabilities;
                    TreeViewPanelConfigurations[supportDevicesModule].TreeViewScreenPanelConfiguration.FilterSettings = GetFilterSettings(RootConfigName + "Filters", supportDevicesModule);
                }
            }
        }

        public override bool InitializePresenter(string id)
        {
            panelId = id;
            // Prefix used by LoadPanelConfigurations to build section names such as
            // Monitoring.Representations.
            RootConfigName = "Monitoring.";
            base.InitializePresenter(panelId);
            
            if (kernel != null)
            {
                
                var parametersManagerBricks = kernel.ElementsProvider.GetElements<ParametersManagerBrick>();
                
                foreach (var brick in parametersManagerBricks)
                {
                    ParametersManagerBrick parameterBrick = brick;
                    if (parameterBrick.parameterManagerPort.GetModel(EnvironmentModelid) != null)
                    {
                        _synchronizedAttr = parameterBrick.parameterManagerPort.GetAttribute(SynchronizationAttrPath);
                        // The search stops at the first brick with an Environment model even when
                        // it lacks the Synchronized attribute.
                        if (_synchronizedAttr == null)
                            break;
                        _synchronizedAttr.ValueChanged += OnSynchronizationChanged;
                        // Calls the handler directly so the HMI gets the current synchronization
                        // state before any change.
                        OnSynchronizationChanged(this, _synchronizedAttr);
                        break;
                    }
                }
                // Single throws unless exactly one brick has this full id.
                var deviceParameterManagerElement = parametersManagerBricks.Single(brick => brick.FullId.Equals(kernel.DomainId + "#DEV#Drive#DeviceModule.CD.ParameterModel"));
                DeviceModel = deviceParameterManagerElement?.parameterManagerPort?.GetModel(DeviceParameterModelId);
            }
            return true;
        }

        public override UiResponseMessage TreatCurrentRequest(UiRequestMessage request)
        {
            var messageInfo = request as GetInfoRqst;
            if (messageInfo == null)
                return base.TreatCurrentRequest(request);

            switch (messageInfo.InfoId)
            {
                case "SynchronizedAttribute":
                    var getSynchronizedStateValueRsp = new GetInfoRsp(panelId)
                    {
                            Value = _synchronizedAttr != null ? _synchronizedAttr.AsString() : "NO"
                    };
                    return getSynchronizedStateValueRsp;
                case "GetLinkedParamId":
                    var getLinkedParamId = new GetInfoRsp(panelId)
                    {
                            Value = GetLinkedParameter((object[]) messageInfo.arguments)
                    };
                    return getLinkedParamId;
                default:
                    return base.TreatCurrentRequest(request);
            }
        }

        /// <summary>
        /// Does nothing for a single module. The configuration is filled for all modules by the
        /// parameterless overload above.
        /// </summary>
        protected override void LoadPanelConfigurations(string supportedDevicesAndModule)
        {
        }

        protected override void UnloadPanelConfigurations(string supportedDevicesAndModule)
        {
        }

        /// <summary>
        /// Returns the id of the first parameter in the group named by arguments[0]. It gives an
        /// empty string when there are no arguments, no device model, no such group, or an empty
        /// group.
        /// </summary>
        private string GetLinkedParameter(object[] arguments)
        {
            var linkedParamId = string.Empty;
            if (arguments.Length > 0)
            {
                string groudFullId = arguments[0].ToString();
                IGroup realTimeGroup = DeviceModel?.GetGroup(groudFullId);
                if (realTimeGroup != null && realTimeGroup.GetParameters().Count > 0)
                {
                    linkedParamId = realTimeGroup.GetParameters()[0].Id;
                }
            }

            return linkedParamId;
        }

        /// <summary>
        /// Value 0 sends Synchronized false and 1 sends true. Any other value sends nothing. The
        /// cast to EnumAttribute&lt;uint&gt; requires that attribute type.
        /// </summary>
        private void OnSynchronizationChanged(object sender, IAttribute attribute)
        {
            var synchronizedAttribute = (EnumAttribute<uint>) attribute;
            if (synchronizedAttribute != null && (uint) synchronizedAttribute.AsObject() == 0)
                SendInfoToHmi("Synchronized", false);
            else if (synchronizedAttribute != null && (uint) synchronizedAttribute.AsObject() == 1)
                SendInfoToHmi("Synchronized", true);
        }

        /// <summary>
        /// Sends one EventInfo for this panel carrying the given id and value.
        /// </summary>
        private void SendInfoToHmi(string infoId, object newValue)
        {
            var wpfEventV2 = new EventInfo(panelId) {InfoId = infoId, Value = newValue};
            NotifyHMIEventOccured(new UiEventMessage[] {wpfEventV2});
        }
    }
}
