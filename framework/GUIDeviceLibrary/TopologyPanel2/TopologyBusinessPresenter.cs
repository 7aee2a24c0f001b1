using GUILibraryInterfaces.UIPresenter;
using KernelInterfaces.Techno;
using ParametersManager.Architecture;
using RENLAVO.SysDev.Architecture;
using UIMessagesLibrary.UISpecificMessages;

namespace GUIDeviceLibrary.TopologyPanel2
{
    /// <summary>
    /// The business side of a topology creation panel: it finds the system device and its parameters
    /// model (which holds MDL#Topology), answers whether a new topology is being created (none is yet)
    /// and whether the DTM runs in the product's own frame, and hands the panel's get and set info
    /// requests to GetInfoIdValue and SetInfoIdValue. Once the panel's OK has written the edited
    /// topology (UpdateValueToModel), the system device applies it.
    /// </summary>
    public class TopologyBusinessPresenter : FunctionalBusinessPresenter
    {
        protected DeviceBrick systemDevice;
        protected ParametersManagerBrick topologyPM;

        public override bool InitializePresenter(string id)
        {
            base.InitializePresenter(id);
            if (kernel != null)
            {
                string module = kernel.DomainId + "#SystemDeviceModule#SystemDeviceModule.";
                systemDevice = kernel.ElementsProvider.GetElement<DeviceBrick>(module + "DD.SystemDevice");
                topologyPM = kernel.ElementsProvider.GetElement<ParametersManagerBrick>(module + "CD.ParameterModel");
            }
            return true;
        }

        public override UiResponseMessage TreatCurrentRequest(UiRequestMessage request)
        {
            switch (request)
            {
                case GetInfoRqst getInfo:
                    return GetInfoIdValue(getInfo.InfoId);
                case SetInfoRqst setInfo:
                    UiResponseMessage response = SetInfoIdValue(setInfo.InfoId, setInfo.Value);
                    if (setInfo.InfoId == UpdateValueToModelInfoId)
                    {
                        ApplyEditedTopology();
                    }
                    return response;
                case PerformActionRqst action:
                    return PerformAction(action.ActionId, action.Arguments);
                default:
                    return base.TreatCurrentRequest(request);
            }
        }

        /// <summary>The request of the panel's OK that writes the edited topology.</summary>
        private const string UpdateValueToModelInfoId = "UpdateValueToModel";

        private const string GetDevicesModulesToLoadServiceId = "GetDevicesModulesToLoad";

        /// <summary>
        /// Applies the edited topology: a new one when none was created yet, the devices' modules
        /// named by the system's GetDevicesModulesToLoad where it has one, then ApplyTopology.
        /// </summary>
        private void ApplyEditedTopology()
        {
            SystemDeviceBrick system = systemDevice as SystemDeviceBrick;
            if (system == null)
            {
                return;
            }
            system.PrepareForEditTopology(!system.TopologyCreated);
            if (system.SynchronousServiceExists(GetDevicesModulesToLoadServiceId))
            {
                system.ExecuteSynchronousDeviceService(GetDevicesModulesToLoadServiceId);
            }
            system.ApplyTopology(true);
        }

        protected virtual UiResponseMessage GetInfoIdValue(string infoId)
        {
            GetInfoRsp response = new GetInfoRsp(panelId) { InfoId = infoId };
            SystemDeviceBrick system = systemDevice as SystemDeviceBrick;
            switch (infoId)
            {
                case "CreationModeActivated":
                    response.Value = system != null && !system.TopologyCreated;
                    break;
                case "IsPS3FDT":
                    response.Value = system != null && system.IsPS3FDT();
                    break;
            }
            return response;
        }

        /// <summary>No action is known at this level: the response carries the action's id alone.</summary>
        protected virtual UiResponseMessage PerformAction(string actionId, object arguments)
        {
            return new PerformActionRspExt(panelId) { ActionId = actionId };
        }

        /// <summary>No information can be set at this level: the response reports failure.</summary>
        protected virtual UiResponseMessage SetInfoIdValue(string infoId, object newValue)
        {
            return new SetInfoRsp(panelId) { InfoId = infoId, Success = false };
        }
    }
}
