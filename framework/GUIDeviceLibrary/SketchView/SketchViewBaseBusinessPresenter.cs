using GUILibraryInterfaces.UIPresenter;
using KernelInterfaces.Techno;
using ParametersManager.Architecture;
using ParametersManager.Valorizations.Attributes;
using RENLAVO.SysDev.Architecture;
using UIMessagesLibrary.UISpecificMessages;

namespace GUIDeviceLibrary.SketchView
{
    /// <summary>
    /// The business side of a sketch view panel: it answers the panel's information requests
    /// through GetInfoIdValue (this level knows whether the DTM runs in the product's own frame,
    /// "IsPS3FDT"), tells whether the drive is online (the environment's synchronized state reads
    /// "YES") and sets properties of a panel.
    /// </summary>
    public class SketchViewBaseBusinessPresenter : FunctionalBusinessPresenter
    {
        private const string SystemDeviceId = "#SystemDeviceModule#SystemDeviceModule.DD.SystemDevice";
        private const string EnvironmentModelId = "#SystemDeviceModule#SystemDeviceModule.CD.ExtraData.ParameterModel";
        private const string SynchronizedPath = "MDL#Environment|CFG#States|CFG#ApplicativeStates|PRM#Synchronized|ATB#value";

        private IAttribute synchronizedAttribute;

        /// <summary>The system device, whose parameters model holds the topology.</summary>
        protected SystemDeviceBrick SystemDevice
        {
            get { return kernel?.ElementsProvider?.GetElement<DeviceBrick>(kernel.DomainId + SystemDeviceId) as SystemDeviceBrick; }
        }

        /// <summary>True while the DTM is synchronized with the drive.</summary>
        protected bool IsOnline
        {
            get
            {
                if (synchronizedAttribute == null)
                    synchronizedAttribute = kernel?.ElementsProvider?.GetElement<ParametersManagerBrick>(kernel.DomainId + EnvironmentModelId)?.parameterManagerPort?.GetAttribute(SynchronizedPath);
                return synchronizedAttribute != null && synchronizedAttribute.AsString() == "YES";
            }
        }

        public override UiResponseMessage TreatCurrentRequest(UiRequestMessage request)
        {
            if (request is GetInfoRqst getInfo)
                return GetInfoIdValue(getInfo.InfoId);
            return base.TreatCurrentRequest(request);
        }

        /// <summary>The value of an information of the panel; this level answers "IsPS3FDT" only.</summary>
        protected virtual UiResponseMessage GetInfoIdValue(string infoId)
        {
            GetInfoRsp response = new GetInfoRsp(panelId) { InfoId = infoId };
            if (infoId == "IsPS3FDT")
            {
                var system = SystemDevice;
                response.Value = system != null && system.IsPS3FDT();
            }
            return response;
        }
    }
}
