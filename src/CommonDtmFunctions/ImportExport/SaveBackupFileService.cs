/*
 * Saves a backup of the device to a local file. The user picks the target, the backup file path
 * stored on the device is read from the DeviceParameters model, and PrepareFileUtility uploads
 * that file to disk before the outcome is shown. The monitoring session timeout service is stopped
 * before the dialog and restarted in finally, so it resumes even after a cancel or an exception.
 */
namespace CommonDtmFunctions.ImportExport
{
    using System;
    using ArchitectureLayer.Architecture;
    using CommonDtmFunctions.Properties;
    using CommonDtmShared;
    using CommonDtmShared.Common;
    using RENLAVO.FM;
    using RENLAVO.FM.Architecture;
    using RENLAVO.SysDev.Architecture;
    using GUILibraryInterfaces.DialogBox;
    using ParametersManager.Architecture;
    using ParametersManager.Valorizations.Configurations;
    using ParametersManager.Valorizations.Model;
    using ParametersManager.Valorizations.Parameters;

    public class SaveBackupFileService : BaseSaveRestoreFunctionService
    {
        #region Constant Fields

        /// <summary>
        /// The service identifier
        /// </summary>
        public const string ExpBackUpFunctionModelId = "SaveBackupFileService";

        /// <summary>
        /// The service identifier
        /// </summary>
        public const string ExpBackUpServiceId = "SaveBackupFileService";
        /// <summary>
        /// Id of the synchronous root-device service that is paused for the duration of the backup.
        /// </summary>
        private const string MonitoringSessionTimeOutServiceId = "MonitoringSessionTimeOutService";

        #endregion

        #region Fields
        private readonly SystemDeviceBrick systemDevice;
        private readonly DeviceBrick deviceBrick;

        #endregion

        #region Constructor Methods

        // CTOR
        public SaveBackupFileService(IArchitectureElement serviceOwner)
            : base(SaveBackupFileService.ExpBackUpServiceId, SaveBackupFileService.ExpBackUpServiceId, serviceOwner)
        {
            this.deviceBrick = (DeviceBrick)serviceOwner;
            // The root device must be a SystemDeviceBrick, or this cast throws.
            this.systemDevice = (SystemDeviceBrick) this.deviceBrick.GetRootDevice();
        }

        #endregion

        #region Methods

        /// <summary>
        /// Method called to execute the Export To File action.
        /// </summary>
        /// <returns>
        /// Returns 'true' if the function is executed OK, otherwise 
        /// 'false'.
        /// </returns>
        protected override bool ExecuteFunction()
        {
            // Stays empty unless UploadFileToDisk sets it; a non-empty value then replaces the
            // generic failure text.
            var response = string.Empty;
            // Starts true, so a cancelled dialog or a missing backup path still returns true; only
            // a declined overwrite, a failed upload or an exception returns false.
            bool isSuccessful = true;

            // open custom file name dialog window.
            FileDialogSettings fileDialogSetting = new FileDialogSettings("SaveFileDialog", GetCurrentDirectoryPath(), Resource.BKI_CONF_PKG, Resource.BKI_CONF_EXTENSION, false);

            // open file dialog to select download location folder and file name.
            try
            {
                // Stopped before the dialog opens, so the session service stays idle for the whole
                // interaction.
                this.StopDtmSession();

                object[] dialogReturn = this.FunctionManager?.DisplayFileDialogBox(fileDialogSetting);
                // Proceeds only when at least two elements come back and the first one is 1.
                if (((dialogReturn != null) && (dialogReturn.Length >= 2)) && ((int)dialogReturn[0] == 1))
                {
                    var mySetting = dialogReturn[1] as FileDialogSettings;
                    if (mySetting != null)
                    {
                        string ext = System.IO.Path.GetExtension(mySetting.SelectedFile);
                        // Any other non-empty extension gets BackUpFileExtensionFormat appended,
                        // and only then is an existing file checked; a name with no extension is
                        // kept as is.
                        if (!(string.IsNullOrEmpty(ext)) && !ext.Equals(this.BackUpFileExtensionFormat, StringComparison.CurrentCultureIgnoreCase))
                        {
                            mySetting.SelectedFile = mySetting.SelectedFile + this.BackUpFileExtensionFormat;

                            // to check whether same name file exists.
                            if (System.IO.File.Exists(mySetting.SelectedFile))
                            {
                                string warningMessage = string.Format(Resource.FileReplaceWarning, mySetting.SelectedFile + this.BackUpFileExtensionFormat, Environment.NewLine);
                                if (!this.SetMessage(warningMessage, Resource.BackUpConfigurationTitle, MsgStyle.OKCancelWarning, MsgIco.informationIcon).Equals(MsgBt.resultOK))
                                {
                                    isSuccessful = false;
                                }
                            }
                        }

                        if (isSuccessful)
                        {
                            var localFolderPath = mySetting.SelectedFile;

                            // set the current directory path.
                            this.SetCurrentDirectoryPath(System.IO.Path.GetDirectoryName(localFolderPath));

                            IModel deviceParameters = this.ParametersManagerPort?.GetModel("DeviceParameters");
                            IConfiguration backupFilePathConfig = deviceParameters?.GetConfiguration("BackupFilePathConfiguration");

                            // Without BackupFilePathConfiguration or a non-empty Backup_File_Path
                            // value, nothing is uploaded and no message is shown.
                            if (backupFilePathConfig != null)
                            {
                                string drivePath = backupFilePathConfig.GetParameter("Backup_File_Path")?.GetAttribute("Value")?.AsString();
                                if (!string.IsNullOrEmpty(drivePath))
                                {
                                    this.ShowWaitDialog(true);
                                    // The wait dialog stays open while this call blocks and is
                                    // closed before the result message, so the two never overlap.
                                    isSuccessful = new PrepareFileUtility(this.DeviceBrick).UploadFileToDisk(drivePath, localFolderPath, out response);

                                    string message;

                                    if (isSuccessful)
                                    {
                                        message = Resource.BackUpSuccess + " " + mySetting.SelectedFolder;
                                    }
                                    else
                                    {
                                        message = string.IsNullOrEmpty(response) ? Resource.BackUpFailur : response;
                                    }

                                    // Close the wait dialog
                                    this.ShowWaitDialog(false);
                                    this.SetMessage(message, Resource.BackUpConfigurationTitle, MsgStyle.MsgOk, MsgIco.iconInformation);
                                }
                            }
                        }
                    }
                }
            }
            catch (Exception)
            {
                isSuccessful = false;
                // Closes the wait dialog in case the exception came while it was open during the
                // upload.
                this.ShowWaitDialog(false);
            }
            finally
            {
                // Runs on every path, including a cancel or an exception, so the session service
                // is always offered a restart.
                this.StartDtmSession();
            }

            return isSuccessful;
        }

        private void StopDtmSession()
        {
            // Ends the service only if it exists; without a system device, nothing happens.
            if (this.systemDevice != null && this.systemDevice.SynchronousServiceExists(MonitoringSessionTimeOutServiceId))
            {
                this.systemDevice.EndSynchronousDeviceService(MonitoringSessionTimeOutServiceId);
            }
        }

        private void StartDtmSession()
        {
            // Restarts the service only when it exists and InitSynchronousDeviceService succeeds;
            // a failed init leaves it stopped.
            if (this.systemDevice != null && this.systemDevice.SynchronousServiceExists(MonitoringSessionTimeOutServiceId) &&
                this.systemDevice.InitSynchronousDeviceService(MonitoringSessionTimeOutServiceId))
            {
                this.systemDevice.ExecuteSynchronousDeviceService(MonitoringSessionTimeOutServiceId, null);
            }
        }

        #endregion
    }
}
