/*
 * Restores a saved security policy file to the device. It first reads the device-side security
 * file path from the device parameters; if that path is empty, nothing is shown and false is
 * returned. Otherwise it opens a file picker filtered to .secp files and asks the user to confirm
 * a restore warning. It then downloads the chosen file to the device behind a wait dialog and
 * shows a success or failure message. DoExecute returns the success flag and the chosen path,
 * which is empty when no file was picked.
 */
using System;
using ArchitectureLayer.Services;
using ParametersManager.Valorizations.Attributes;
using CommonDtmShared.Common;
using CommonDtmServices.Properties;
using RENLAVO.FM.Architecture;
using RENLAVO.FM;
using GUILibraryInterfaces.DialogBox;

namespace CommonDtmServices.SecurityConfigurationService
{
    public class RestoreSecurityConfigurationService : SaveRestoreSecurityConfigurationBaseService
    {
        private const string ServiceId = "RestoreSecurityConfigurationService";
        private const string OpenFileDialogId = "OpenFileDialog";

        public RestoreSecurityConfigurationService(IServiceOwner serviceOwner) : base(ServiceId, serviceOwner)
        {
        }

        protected override object[] DoExecute(params object[] arguments)
        {
            bool isSuccess = false;
            string filePath = string.Empty;
            try
            {
                // Exceptions are swallowed here. isSuccess stays false, while filePath keeps any
                // value assigned through ref before the throw.
                isSuccess = RestoreSecurityFile(ref filePath);
            }
            catch (Exception )
            {
                //Exception is ignored due to no operation in exception
            }
            
            return new object[] { isSuccess, filePath };
        }

        private bool RestoreSecurityFile(ref string filePath)
        {
            bool isSuccess = false;

            string securityFilePath = GetSecurityFilePath();

            if (!string.IsNullOrEmpty(securityFilePath))
            {
                // Get current directory path
                string directoryPath = GetCurrentDirectoryPath();

                // Popup file dialog to specify backup file name
                FileDialogSettings fileSettings = new FileDialogSettings(OpenFileDialogId, directoryPath, "", "Security Policy Files (*.secp)|*.secp", false);
                // A null function manager skips the dialog, and the method returns false.
                object[] dialogResults = functionManager?.DisplayFileDialogBox(fileSettings);
                if (dialogResults != null && dialogResults.Length >= 2)
                {
                    // The dialog returns the button at index 0 and the settings carrying the
                    // selected file at index 1; any answer other than OK ends the restore.
                    if (dialogResults[0] != null && dialogResults[0] is DialogBoxResult result)
                    {
                        if (result == DialogBoxResult.Msgb1_Ok)
                        {
                            if (dialogResults[1] is FileDialogSettings dialogResult)
                            {
                                filePath = dialogResult.SelectedFile;

                                // Display backup message
                                var displayBackupResult = new CommonDtmShared.Common.DisplayConfigurationNotification(kernel)?.ShowRestoreWarningMessage(filePath);

                                // Read backup file and update to device
                                if (displayBackupResult == MsgBt.MsgB5_Continue)
                                {
                                    // Only Continue on the restore warning starts the transfer.
                                    // Any other answer returns false, with filePath already set.
                                    isSuccess = TransferFileToDevice(securityFilePath, filePath);
                                }
                            }
                        }
                    }
                }
            }
            return isSuccess;
        }

        private bool TransferFileToDevice(string filePath, string sourceFilePath)
        {
            // The wait dialog is closed once DownloadFileToDevice returns; an exception from the
            // download propagates to DoExecute's catch.
            ShowWaitDialog(true);
            // The device-side path is passed first and the user's file second. The utility can
            // report its own failure text through displayMessage.
            var isSuccess = new CommonDtmShared.PrepareFileUtility(DtmDeviceBrick).DownloadFileToDevice(filePath, sourceFilePath, out var displayMessage);
            ShowWaitDialog(false);
            if (isSuccess)
            {
                DisplayMessage(isSuccess, Resources.StoreBackupSuccessful, Resources.StringSuccess);
            }
            else
            {
                // The utility's text is preferred. When it is empty, the resource message is
                // formatted with the device-side path.
                string message = string.IsNullOrEmpty(displayMessage)
                    ? string.Format(Resources.StringInvalidSecurityFile, filePath)
                    : displayMessage;
                DisplayMessage(isSuccess, message, Resources.RestoreOperation_Failed);
            }
            return isSuccess;
        }
    }
}
