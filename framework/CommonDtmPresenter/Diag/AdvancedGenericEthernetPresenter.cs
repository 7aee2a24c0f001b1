using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using KernelInterfaces.Techno;
using ParametersManager.Valorizations.Configurations;
using UIMessagesLibrary.UISpecificMessages;

namespace CommonDtmPresenter.Diag
{
    /// <summary>
    /// The business side of an Ethernet diagnostics page: it shows each parameter of its
    /// configuration of the drive's model (ConfigurationName, which the drive's Ethernet
    /// diagnostics service fills from the device file GetFilePath names), linked to the
    /// parameter's value. The panel asks the values (GetInfo "ControlInfos": DiagControlInfo by
    /// parameter) and the file (GetInfo "DiagnosticFilePath"), and gets each change as an
    /// EventInfo whose InfoId is the parameter and whose Value is its DiagControlInfo.
    /// </summary>
    public class AdvancedGenericEthernetPresenter : DiagCommonPresenter
    {
        private const string DeviceParameterModelPath = "#DEV#Drive#DeviceModule.CD.ParameterModel";

        /// <summary>The values the page shows, by parameter (the link id).</summary>
        protected Dictionary<string, DiagControlInfo> ControlInfos { get; } = new Dictionary<string, DiagControlInfo>();

        /// <summary>The configuration of the drive's model the page shows.</summary>
        protected virtual string ConfigurationName => "DiagAdvancedNetworkData";

        /// <summary>The drive's RAM configuration.</summary>
        protected IConfiguration RamConfiguration => DeviceModel?.GetConfiguration("RAM");

        /// <summary>The device file holding the page's diagnostics.</summary>
        protected virtual string GetFilePath()
        {
            return string.Empty;
        }

        /// <summary>The global path of the value the page links for a parameter of a configuration.</summary>
        protected virtual string GetParameterPath(string configurationName, string parameterName)
        {
            return kernel.DomainId + DeviceParameterModelPath + "|MDL#DeviceParameters|CFG#" + configurationName + "|PRM#" + parameterName + "|ATB#Value";
        }

        public override bool InitializePresenter(string id)
        {
            bool initialized = base.InitializePresenter(id);
            ControlInfos.Clear();
            IConfiguration configuration = DeviceModel?.GetConfiguration(ConfigurationName);
            if (configuration == null)
                return initialized;
            foreach (string parameterId in configuration.GetParameters().Select(parameter => parameter.Id).ToList())
            {
                ControlInfos[parameterId] = new DiagControlInfo { ParameterName = parameterId };
                Linker.RegisterLink(parameterId, GetParameterPath(ConfigurationName, parameterId));
            }
            return initialized;
        }

        public override UiResponseMessage TreatCurrentRequest(UiRequestMessage request)
        {
            if (request is GetInfoRqst getInfo && getInfo.InfoId == "ControlInfos")
                return new GetInfoRsp(panelId) { InfoId = getInfo.InfoId, Value = ControlInfos.Values.ToList() };
            if (request is GetInfoRqst file && file.InfoId == "DiagnosticFilePath")
                return new GetInfoRsp(panelId) { InfoId = file.InfoId, Value = GetFilePath() };
            return base.TreatCurrentRequest(request);
        }

        /// <summary>A linked value changed: the page's value takes it and the panel is told.</summary>
        public override void NotificationLinkedDataHasChanged(object objectId, object newValue)
        {
            if (objectId is string id && ControlInfos.TryGetValue(id, out DiagControlInfo controlInfo))
            {
                controlInfo.Value = newValue?.ToString();
                NotifyHMIEventOccured(new Collection<UiEventMessage> { new EventInfo(panelId) { InfoId = id, Value = controlInfo } });
            }
        }

        protected void NotifyHMIEventOccured(Collection<UiEventMessage> eventMessages)
        {
            NotifyHMIEventOccured(eventMessages.ToArray());
        }
    }
}
