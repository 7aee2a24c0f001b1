using CommonDtmShared;
using CommonParametersManager;
using GUILibraryInterfaces.UIPresenter;
using KernelInterfaces.Techno;
using RENLAVO.SysDev.Architecture;
using UIMessagesLibrary.UISpecificMessages;

namespace CommonDtmPresenter.SaveRestoreConfig
{
    /// <summary>
    /// The business side of the save configuration dialog ("SaveConfigurationScreen"): the user
    /// picks where the drive's configuration is kept (PerformAction "SaveConfiguration", argument:
    /// the attribute that holds it, a customer configuration such as "CusConf1Value"); the active
    /// values are copied there and the device state of that configuration is set. The result is
    /// true once saved.
    /// </summary>
    public class SaveConfigPresenter : PSDialogBoxGenericPresenter
    {
        public const string SaveConfigurationAction = "SaveConfiguration";

        private const string DeviceBrickPath = "#DEV#Drive#DeviceModule.DD.Device";

        /// <summary>The drive's device; null when the drive module is not loaded.</summary>
        private DeviceBrick _deviceBrick;

        public override bool InitializePresenter(string id)
        {
            bool initialized = base.InitializePresenter(id);
            _deviceBrick = kernel?.ElementsProvider.GetElement<DeviceBrick>(kernel.DomainId + DeviceBrickPath);
            return initialized;
        }

        public override UiResponseMessage TreatCurrentRequest(UiRequestMessage request)
        {
            if (request is PerformActionRqst action && action.ActionId == SaveConfigurationAction)
                return new PerformActionRspExt(panelId) { ActionId = action.ActionId, Success = true, Result = Save(action.Arguments as string) };
            return base.TreatCurrentRequest(request);
        }

        private bool Save(string targetConfiguration)
        {
            if (string.IsNullOrEmpty(targetConfiguration) || !(_deviceBrick?.ParametersManager is IDtmParametersManagerPort port))
                return false;
            port.CopyConfiguration(targetConfiguration);
            new DriveFunctionsUtility().UpdateDeviceStateParamOffline(_deviceBrick, targetConfiguration);
            return true;
        }
    }
}
