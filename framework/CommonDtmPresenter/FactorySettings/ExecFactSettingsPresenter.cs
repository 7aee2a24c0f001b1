using System.Linq;
using CommonParametersManager;
using GUILibraryInterfaces.UIPresenter;
using KernelInterfaces.Techno;
using ParametersManager.Architecture;
using RENLAVO.SysDev.Architecture;
using UIMessagesLibrary.UISpecificMessages;

namespace CommonDtmPresenter.FactorySettings
{
    /// <summary>
    /// The business side of the factory settings dialog. It tells the dialog whether a
    /// communication option is present (GetInfo "IsCommOptionPresent") and resets what the user
    /// chose (PerformAction "ExecuteFactorySettings", arguments: bool[] { drive configuration,
    /// motor control, communication option }): the drive's configuration (motor control included)
    /// to its factory values, and the communication option's Ethernet settings when an option
    /// is present.
    /// </summary>
    public class ExecFactSettingsPresenter : PSDialogBoxGenericPresenter
    {
        public const string IsCommOptionPresentInfo = "IsCommOptionPresent";
        public const string ExecuteFactorySettingsAction = "ExecuteFactorySettings";

        private const string SystemDevicePath = "#SystemDeviceModule#SystemDeviceModule.DD.SystemDevice";
        private const string DeviceParameterModelPath = "#DEV#Drive#DeviceModule.CD.ParameterModel";

        /// <summary>The system device of the kernel; null when it is not loaded.</summary>
        protected IDeviceBrick _systemDevice;

        public override bool InitializePresenter(string dialogId)
        {
            bool initialized = base.InitializePresenter(dialogId);
            _systemDevice = kernel?.ElementsProvider.GetElement<SystemDeviceBrick>(kernel.DomainId + SystemDevicePath);
            return initialized;
        }

        public override UiResponseMessage TreatCurrentRequest(UiRequestMessage request)
        {
            if (request is GetInfoRqst getInfo && getInfo.InfoId == IsCommOptionPresentInfo)
            {
                UiResponseMessage response = IsCommOptionPresent();
                if (response is GetInfoRsp info)
                    info.InfoId = getInfo.InfoId;
                return response;
            }
            if (request is PerformActionRqst action && action.ActionId == ExecuteFactorySettingsAction)
                return new PerformActionRspExt(panelId) { ActionId = action.ActionId, Success = true, Result = ExecuteFactorySettings(action.Arguments as bool[]) };
            return base.TreatCurrentRequest(request);
        }

        /// <summary>Whether the device has a communication option (the answer's Value, a bool); none by default.</summary>
        protected virtual UiResponseMessage IsCommOptionPresent()
        {
            return new GetInfoRsp(panelId) { Value = false };
        }

        /// <summary>False when nothing was chosen or the drive's parameters are not loaded.</summary>
        private bool ExecuteFactorySettings(bool[] choices)
        {
            if (choices == null || !choices.Any(choice => choice))
                return false;
            var port = kernel?.ElementsProvider.GetElement<ParametersManagerBrick>(kernel.DomainId + DeviceParameterModelPath)?.parameterManagerPort as IDtmParametersManagerPort;
            if (port == null)
                return false;
            if (choices.Take(2).Any(choice => choice))
                port.ResetToFactorySettings();
            if (choices.ElementAtOrDefault(2) && (IsCommOptionPresent() as GetInfoRsp)?.Value is bool present && present)
                port.ExecuteAdvancedEthernetFCS();
            return true;
        }
    }
}
