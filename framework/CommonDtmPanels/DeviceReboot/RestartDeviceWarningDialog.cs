using CommonDtmFunctions.Properties;
using CommonDtmPanels.SaveRestoreConfig;
using GUILibraryInterfaces.DialogBox;

namespace CommonDtmPanels.DeviceReboot
{
    /// <summary>
    /// The question of "Reboot the device" ("RestartDeviceWarningDialog", which 023's
    /// DriveRebootService opens without user data): the configuration functions' message box as a
    /// Yes/No warning; Yes answers "1", the answer on which the service restarts the device.
    /// </summary>
    public class RestartDeviceWarningDialog : ConfigurationConfirmationBox
    {
        public override void SetUserData(params object[] userData)
        {
            base.SetUserData(Resource.Title_RestartDevice, "The device will restart, and its communication will be interrupted until it is back. Restart the device?", "alert");
            DialogBoxStyle = DialogBoxStyle.YesNo;
        }

        protected override void ClickingButtonOK()
        {
            Result[0] = "1";
            CloseDialogBox();
        }
    }
}
