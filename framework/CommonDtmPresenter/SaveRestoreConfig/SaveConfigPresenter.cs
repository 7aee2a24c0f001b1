using GUILibraryInterfaces.UIPresenter;
using KernelInterfaces.Techno;
using RENLAVO.SysDev.Architecture;
using UIMessagesLibrary.UISpecificMessages;

namespace CommonDtmPresenter.SaveRestoreConfig
{
    /// <summary>
    /// The business side of the save configuration dialog ("SaveConfigurationScreen"): the user
    /// picks where the drive's configuration is kept (PerformAction "SaveConfiguration", argument:
    /// the attribute that holds it, a customer configuration such as "CusConf1Value"); the drive's
    /// save service saves it (online in the drive too), copying the active values there and setting
    /// the device state of that configuration. The result is true once saved.
    /// </summary>
    public class SaveConfigPresenter : PSDialogBoxGenericPresenter
    {
        public const string SaveConfigurationAction = "SaveConfiguration";

        private const string DeviceBrickPath = "#DEV#Drive#DeviceModule.DD.Device";
        private const string SaveServiceId = "ConfigurationSaveService";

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

        /// <summary>Runs the drive's save service (094's ConfigurationSaveService): online it has the drive save to that configuration, then copies it in the model.</summary>
        private bool Save(string targetConfiguration)
        {
            object[] saved = string.IsNullOrEmpty(targetConfiguration) || _deviceBrick?.SynchronousServiceExists(SaveServiceId) != true ? null
                : _deviceBrick.ExecuteSynchronousDeviceService(SaveServiceId, targetConfiguration);
            return saved != null && saved.Length > 0 && saved[0] is bool done && done;
        }
    }
}
