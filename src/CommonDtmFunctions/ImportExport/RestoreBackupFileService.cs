/*
 * Restores a device configuration from a backup image file that the user picks. ExecuteFunction
 * opens a file dialog in the last used folder and checks the file with ValidateBackupImageFile. It
 * then asks for confirmation and downloads the file to the device path read from the
 * BackupFilePathConfiguration parameters. After a successful download it sends the security policy
 * parameters gathered by GetSecurityPolicyCustomParameters through the device's upload security
 * service. A wait dialog covers the transfer, a success or error message ends the flow, and the
 * method returns whether the download succeeded.
 */
using ArchitectureLayer.Architecture;
using CommonDtmFunctions.Properties;
using CommonDtmShared;
using CommonDtmShared.Common;
using RENLAVO.FM;
using RENLAVO.SysDev.Architecture;
using GUILibraryInterfaces.DialogBox;
using System;
using System.Collections.Generic;
using System.IO;
using ParametersManager.Valorizations.Configurations;
using ParametersManager.Valorizations.Parameters;
using ParametersManager.Architecture;
using CommonParameterTemplates;


namespace CommonDtmFunctions.ImportExport
{
    public class RestoreBackupFileService : BaseSaveRestoreFunctionService
    {
        public const string RestoreBackUpFunctionModelId = "RestoreBackupFileService";
        public const string RestoreBackUpServiceId = "RestoreBackupFileService";
        private const string BackupImageFileValidatorService = "BackupImageFileValidator";
        /// <summary>
        /// Same owner as the inherited DeviceBrick; ExecuteSecurityService uses this copy and
        /// checks it for null.
        /// </summary>
        private DeviceBrick deviceBrick;
        private const string UploadSecurityServicesID = "UploadSecurityServices";
        private const string ParameterModel = "#DEV#Drive#DeviceModule.CD.ParameterModel";
        /// <summary>
        /// Replaced on each GetSecurityPolicyCustomParameters call, so it holds only the last set
        /// sent to the device.
        /// </summary>
        List<CALSecurityPolicyParameters> securityPolicyParametersList = new List<CALSecurityPolicyParameters>();

        public RestoreBackupFileService(IArchitectureElement serviceOwner)
            : base(RestoreBackUpFunctionModelId, RestoreBackUpServiceId, serviceOwner)
        {
            deviceBrick = serviceOwner as DeviceBrick;
        }

        protected override bool ExecuteFunction()
        {
            bool isSuccess = false;

            try
            {
                string currentDirPath = GetCurrentDirectoryPath();

                FileDialogSettings fileSettings = new FileDialogSettings("OpenFileDialog", currentDirPath, Resource.BackUpFileName, Resource.BKI_CONF_EXTENSION, false);
                
                object[] result = FunctionManager.DisplayFileDialogBox(fileSettings);

                // Continues only when the dialog returned at least two items, the first being 1
                // and the second the settings that carry the chosen file. Any other result ends
                // the method with false and no message.
                if (result != null && result.Length >= 2 && result[0] != null && (int)result[0] == 1)
                {
                    FileDialogSettings filePathSettings = result[1] as FileDialogSettings;
                    if (filePathSettings != null)
                    {
                        string selectedFile = filePathSettings.SelectedFile;

                        if (ValidateBackupImageFile(selectedFile))
                        {
                            // The restore goes ahead only when the user answers Yes to the
                            // warning. Any other answer returns false without a message.
                            var restoreWarning = new DisplayConfigurationNotification(kernel).ShowRestoreWarningMessage(selectedFile);

                            if (restoreWarning == MsgBt.Btn_Yes)
                            {
                                ShowWaitDialog(true);
                                // The folder is remembered only after confirmation, so the next
                                // file dialog starts where this file was found.
                                SetCurrentDirectoryPath(Path.GetDirectoryName(selectedFile));
                                string errorMessage = string.Empty;

                                // Every lookup here is null-conditional. A missing port, model,
                                // configuration or path leaves isSuccess false, which leads to the
                                // generic failure message below.
                                var transferablePaths = ParametersManagerPort?.GetModel("DeviceParameters")?.GetConfiguration("BackupFilePathConfiguration");
                                if (transferablePaths != null)
                                {
                                    var backupFilePath = transferablePaths.GetParameter("Backup_File_Path")?.GetAttribute("Value")?.AsString();
                                    if (!string.IsNullOrEmpty(backupFilePath))
                                    {
                                        // errorMessage is an out value, so the download call
                                        // always overwrites it. It stays empty when the download
                                        // is skipped because the target path is missing.
                                        isSuccess = new PrepareFileUtility(DeviceBrick).DownloadFileToDevice(backupFilePath, selectedFile, out errorMessage);

                                        if (isSuccess)
                                        {
                                            // The security policy is sent only after the file
                                            // reached the device. An exception thrown here goes to
                                            // the catch below, which closes the wait dialog and
                                            // shows the exception text.
                                            ExecuteSecurityService();
                                        }
                                    }
                                }

                                // The wait dialog is closed before the result message is shown.
                                ShowWaitDialog(false);

                                if (isSuccess)
                                {
                                    SetMessage(Resource.StoreBackupSuccessful, Resource.RestoreConfigurationTitle, MsgStyle.Btn_OK, MsgIco.Ico_Information);
                                }
                                else
                                {
                                    // A specific error from the download takes priority. Otherwise
                                    // the generic text is formatted with the selected file path.
                                    SetMessage(string.IsNullOrEmpty(errorMessage) ? string.Format(Resource.StoreBackFailed, selectedFile) : errorMessage,
                                         Resource.RestoreConfigurationTitle,
                                         MsgStyle.Btn_OK,
                                         MsgIco.Ico_Error);
                                }
                            }
                        }
                    }
                }

            }
            catch (Exception ex)
            {
                // Closing the dialog here as well keeps it from staying open when any step above
                // throws.
                ShowWaitDialog(false);
                SetMessage(ex.Message, Resource.RestoreConfigurationTitle, MsgStyle.Btn_OK, MsgIco.Ico_Error);
            }
            return isSuccess;
        }

        /// <summary>
        /// Returns false only when the validator service exists and answers with a bool false. A
        /// missing file, another extension, an absent validator, an empty file or a non-bool answer
        /// all leave the result true.
        /// </summary>
        private bool ValidateBackupImageFile(string selectedFilePath)
        {
            bool isValid = true;
            FileInfo fileInfo = new FileInfo(selectedFilePath);
            if (fileInfo.Exists && fileInfo.Extension.Equals(BackUpFileExtensionFormat, StringComparison.InvariantCultureIgnoreCase) &&
                SystemDevice.SynchronousServiceExists(BackupImageFileValidatorService))
            {
                // The whole file is read into memory and passed as the single argument of the
                // validator service on the system device.
                byte[] fileBytes = File.ReadAllBytes(selectedFilePath);
                if (fileBytes.Length > 0)
                {
                    var response = SystemDevice.ExecuteSynchronousDeviceService(BackupImageFileValidatorService, new object[] { fileBytes });
                    if (response != null && response.Length >= 1)
                    {
                        if (response[0] is bool)
                        {
                            bool isSuccess = (bool)response[0];
                            isValid = isSuccess;
                        }
                    }
                }
            }
            return isValid;
        }

        /// <summary>
        /// Init, Execute and End are called in that order, and only when the service exists and
        /// Init returns true. End is reached only if Execute returns without throwing.
        /// </summary>
        private void ExecuteSecurityService()
        {
            if (deviceBrick != null && deviceBrick.SynchronousServiceExists(UploadSecurityServicesID))
            {
                var result = deviceBrick.InitSynchronousDeviceService(UploadSecurityServicesID);
                if (result)
                {
                    var securityCustomFunctionParam = GetSecurityPolicyCustomParameters();
                    deviceBrick.ExecuteSynchronousDeviceService(UploadSecurityServicesID, new object[] { securityCustomFunctionParam });
                    deviceBrick.EndSynchronousDeviceService(UploadSecurityServicesID);
                }
            }
        }
        /// <summary>
        /// Reaches the parameters manager brick through the kernel's element provider rather than
        /// through ParametersManagerPort. It keeps only parameters of type
        /// CALSecurityPolicyParameters, and a missing kernel, brick, model or configuration yields
        /// an empty list.
        /// </summary>
        private List<CALSecurityPolicyParameters> GetSecurityPolicyCustomParameters()
        {
            var deviceParameterModel = kernel?.ElementsProvider.GetElement<ParametersManagerBrick>($"{kernel.DomainId}{ParameterModel}")?.GetModel("DeviceParameters");
            IConfiguration securityPolicyConfiguration = deviceParameterModel?.GetConfiguration("SecurityPolicyConfiguration");
            securityPolicyParametersList = new List<CALSecurityPolicyParameters>();
            if (securityPolicyConfiguration != null)
            {
                var paramList = securityPolicyConfiguration.GetParameters();
                foreach (IParameter securityPolicyParam in paramList)
                {
                    if (securityPolicyParam is CALSecurityPolicyParameters)
                    {
                        CALSecurityPolicyParameters calSecurityPolicyParam = securityPolicyParam as CALSecurityPolicyParameters;
                        securityPolicyParametersList.Add(calSecurityPolicyParam);
                    }
                }
            }
            return securityPolicyParametersList;
        }
    }
}
