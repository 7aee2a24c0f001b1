using GUIDeviceLibrary.SketchView;
using KernelInterfaces.Techno;
using ParametersManager.Architecture;
using RENLAVO.SysDev.Architecture;
using UIMessagesLibrary.UISpecificMessages;

namespace CommonDtmPresenter.Ethernet.Settings
{
    /// <summary>
    /// The business side of the fast device replacement (FDR) page: the user pushes the drive's
    /// configuration to the FDR server or restores it from there (PerformAction
    /// "PushConfiguration" or "RestoreConfiguration"; result: whether the drive did it), the
    /// panel asks whether these buttons are enabled (GetInfo "PushRestoreAlwaysEnabled") and the
    /// status or error text of the last action (GetInfo "FdrStatusOrError"), the configuration
    /// holding the FDR settings (GetInfo "FdrConfiguration") and how the port gets its IP address
    /// (GetInfo "IpMode", displayed).
    /// </summary>
    public class FDRBusinessPresenter : SketchViewBaseBusinessPresenter
    {
        public const string PushConfigurationAction = "PushConfiguration";
        public const string RestoreConfigurationAction = "RestoreConfiguration";

        private const string DeviceParameterModelPath = "#DEV#Drive#DeviceModule.CD.ParameterModel";
        private const string SystemDevicePath = "#SystemDeviceModule#SystemDeviceModule.DD.SystemDevice";

        /// <summary>The drive's parameter model.</summary>
        protected ParametersManagerBrick _devicePm;

        /// <summary>The system device, through whose protocols manager the drive is reached.</summary>
        protected SystemDeviceBrick systemDevice;

        /// <summary>Whether the last action succeeded.</summary>
        protected bool _fdrActionResult;

        /// <summary>The status or error text of the last action.</summary>
        protected string _fdrStatusOrError = string.Empty;

        public override bool InitializePresenter(string id)
        {
            bool initialized = base.InitializePresenter(id);
            _devicePm = kernel?.ElementsProvider.GetElement<ParametersManagerBrick>(kernel.DomainId + DeviceParameterModelPath);
            systemDevice = kernel?.ElementsProvider.GetElement<DeviceBrick>(kernel.DomainId + SystemDevicePath) as SystemDeviceBrick;
            return initialized;
        }

        /// <summary>Whether push and restore are enabled: while the drive is online.</summary>
        public virtual bool GetPushRestoreButtonState()
        {
            return IsOnline;
        }

        /// <summary>The configuration of the drive's model holding the FDR settings.</summary>
        protected virtual string GetConfigurationName()
        {
            return "BasicFDRConfiguration";
        }

        /// <summary>The drive's parameter telling how the port gets its IP address (FDR needs it served).</summary>
        protected virtual string GetDhcpParameterId()
        {
            return "IM00";
        }

        /// <summary>The device file holding the FDR diagnostics.</summary>
        protected virtual string GetFilePath()
        {
            return string.Empty;
        }

        /// <summary>Runs a push or a restore on the drive; false when it cannot or did not succeed.</summary>
        protected virtual bool LaunchFDRAction(string actionId)
        {
            _fdrActionResult = false;
            return false;
        }

        /// <summary>
        /// Whether the running action is over (_fdrActionResult then tells how it ended). Without a
        /// link to the drive the action cannot go on: it is over, unsuccessful.
        /// </summary>
        protected virtual bool CheckFdrActionCompletion()
        {
            _fdrActionResult = false;
            return true;
        }

        public override UiResponseMessage TreatCurrentRequest(UiRequestMessage request)
        {
            if (request is PerformActionRqst action && (action.ActionId == PushConfigurationAction || action.ActionId == RestoreConfigurationAction))
            {
                bool done = IsOnline && LaunchFDRAction(action.ActionId);
                return new PerformActionRspExt(panelId) { ActionId = action.ActionId, Success = true, Result = done };
            }
            return base.TreatCurrentRequest(request);
        }

        protected override UiResponseMessage GetInfoIdValue(string infoId)
        {
            switch (infoId)
            {
                case "PushRestoreAlwaysEnabled":
                    return new GetInfoRsp(panelId) { InfoId = infoId, Value = GetPushRestoreButtonState() };
                case "FdrStatusOrError":
                    return new GetInfoRsp(panelId) { InfoId = infoId, Value = _fdrStatusOrError };
                case "FdrConfiguration":
                    return new GetInfoRsp(panelId) { InfoId = infoId, Value = GetConfigurationName() };
                case "IpMode":
                    return new GetInfoRsp(panelId) { InfoId = infoId, Value = _devicePm?.parameterManagerPort?.GetAttribute("MDL#DeviceParameters|CFG#RAM|PRM#" + GetDhcpParameterId() + "|ATB#Value")?.AsDisplayedValue() };
                default:
                    return base.GetInfoIdValue(infoId);
            }
        }
    }
}
