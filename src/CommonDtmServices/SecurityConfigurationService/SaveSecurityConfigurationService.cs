/*
 * Exports the device's security configuration to a .secp file the user chooses. The session
 * timeout monitor service is ended before the save dialog opens. It is initialised and executed
 * again in a finally block, whatever the outcome. After the user picks a file, the device-side
 * security file path is read and uploaded to that file behind a wait dialog, and a success or
 * failure message is shown. DoExecute returns the success flag and the chosen path.
 */
using System;
using ArchitectureLayer.Services;
using CommonDtmShared.Common;
using CommonDtmServices.Properties;
using RENLAVO.FM.Architecture;
using RENLAVO.FM;
using GUILibraryInterfaces.DialogBox;

namespace CommonDtmServices.SecurityConfigurationService
{
    public class SaveSecurityConfigurationService : SaveRestoreSecurityConfigurationBaseService
    {
        private const string ServiceId = "SaveSecurityConfigurationService";
        private const string SaveFileDialogId = "SaveFileDialog";
        private const string MonitoringSessionTimeOutServiceId = "MonitoringSessionTimeOutService";
        public SaveSecurityConfigurationService(IServiceOwner serviceOwner) : base(ServiceId, serviceOwner)
        {
        }

        protected override object[] DoExecute(params object[] arguments)
        {
            bool isSuccess = false;
            string filePath = string.Empty;
            try
            {
                // SaveSecurityFile catches its own exceptions, so this catch only receives
                // exceptions thrown by StartDtmSession in its finally block.
                isSuccess = SaveSecurityFile(ref filePath);
            }
            catch (Exception )
            {
                //Exception is ignored due to no operation in exception
            }
            return new object[] { isSuccess, filePath };
        }

        private bool SaveSecurityFile(ref string filePath)
        {
            var isSuccess = false;
            try
            {
                // Stopping happens inside the try, so the finally block restarts the monitor even
                // if stopping or the dialog throws.
                StopDtmSession();
                // Get current directory path
                string directoryPath = GetCurrentDirectoryPath();

                FileDialogSettings fileSettings = new FileDialogSettings(SaveFileDialogId, directoryPath, "", "Security Policy Files (*.secp)|*.secp", false);
                // A null function manager leaves dialogResults null, and the method returns false;
                // the monitor is still restarted.
                var dialogResults = functionManager?.DisplayFileDialogBox(fileSettings);
                if (dialogResults != null && dialogResults.Length >= 2)
                {
                    if (dialogResults[0] != null && dialogResults[0] is DialogBoxResult result)
                    {
                        if (result == DialogBoxResult.Msgb1_Ok)
                        {
                            // Index 1 holds the settings updated with the selected file. filePath
                            // is set even if the upload later fails.
                            if (dialogResults[1] is FileDialogSettings dialogResult)
                            {
                                filePath = dialogResult.SelectedFile;
                                isSuccess = TransferFileToSystem(filePath);
                            }
                        }
                    }
                }
            }
            catch (Exception)
            {
                //Exception is ignored due to no operation in exception
            }

            finally
            {
                StartDtmSession();
            }
            return isSuccess;
        }

        private bool TransferFileToSystem(string filePath)
        {
            bool isSuccess = false;
            string errorMessage = string.Empty;
            try
            {
                ShowWaitDialog(true);
                // An empty device-side path skips the upload, leaving isSuccess false and
                // errorMessage empty, so the failure box then shows an empty message.
                string securityFilePath = GetSecurityFilePath();
                if (!string.IsNullOrEmpty(securityFilePath))
                {
                    isSuccess = new CommonDtmShared.PrepareFileUtility(DtmDeviceBrick).UploadFileToDisk(securityFilePath, filePath, out string uploadErrorMessage);
                    if (!isSuccess)
                    {
                        // A failed upload that gives no text of its own falls back to the generic
                        // export error resource.
                        errorMessage = string.IsNullOrEmpty(uploadErrorMessage) ? Resources.UnknownErrorOccurredExportString: uploadErrorMessage;
                    }
                }
            }
            catch (Exception)
            {
                //Exception is ignored due to no operation in exception
            }
            finally
            {
                // The finally block closes the wait dialog and shows the result even after a
                // caught exception. The success text is the resource string, a space, then the
                // chosen path.
                ShowWaitDialog(false);
                string successMessage = $"{Resources.SaveSuccessString} {filePath}";
                DisplayMessage(isSuccess, isSuccess ? successMessage : errorMessage, isSuccess ? Resources.StringSuccess : Resources.SaveOperation_Failed);
            }
            return isSuccess;
        }

        /// <summary>
        /// Stops the DTM session time out service
        /// </summary>
        private void StopDtmSession()
        {
            // The monitor is ended only when it is registered on the root system device.
            if (systemDevice != null && systemDevice.SynchronousServiceExists(MonitoringSessionTimeOutServiceId))
            {
                systemDevice.EndSynchronousDeviceService(MonitoringSessionTimeOutServiceId);
            }
        }

        /// <summary>
        /// Start/Re-initializes the monitoring Session Time Out Service
        /// </summary>
        private void StartDtmSession()
        {
            // Execution starts only when the service exists and its initialisation returns true. A
            // failed initialisation leaves the monitor stopped.
            if (systemDevice != null && systemDevice.SynchronousServiceExists(MonitoringSessionTimeOutServiceId) && systemDevice.InitSynchronousDeviceService(MonitoringSessionTimeOutServiceId))
            {
                systemDevice.ExecuteSynchronousDeviceService(MonitoringSessionTimeOutServiceId, null);
            }
        }
    }
}
