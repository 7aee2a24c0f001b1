namespace AtsBasicProtocolServices.Upload
{
    using System;
    using System.Collections.Generic;
    using System.Threading;
    using ArchitectureLayer.Architecture;
    using ArchitectureLayer.Architecture.Attributes;
    using AtsBasicBaseProtocolService.Base;
    using AtsBasicParameterManager;
    using AtsBasicServicesCommon.ServicesHandlers;
    using AtsBasicSystemServices;
    using CommonDtmShared;
    using RENLAVO.SysDev.Architecture;
    using FMP;
    using FileTransfert = FMP.FileTransfert;
    using DeviceConfigurationCountersImpl = CommonDtmShared.DeviceConfigurationCountersImpl;
    using ParametersManager.Architecture;
    using ParametersManager.Valorizations.Attributes;

    /// <summary>
    /// This upload service permit to get the values of the drive
    /// </summary>
    [DefaultService(true)]
    public class UploadDrive : ConfigurationTransferAtlasService
    {
        /// <summary>
        /// The UploadDrive parameter model path
        /// </summary>
        private const string ParamModel = "#DEV#Drive#DeviceModule.CD.ParameterModel";
        private const string UploadDeviceServiceId = "UploadDevice";

        private bool uploadSucceed = false;
        private uint dictionaryOfFileNamesAndTheirVersionCount = 0;
        private string connectMode;
        private bool isRefreshExecuted = true;

        /// <summary>
        /// The atlas parameters manager port
        /// </summary>
        private readonly AtlasParametersManagerPort atsBasicParameterManagerPort;

        /// <summary>
        /// Upload compatibility handler object
        /// </summary>
        private readonly UploadCompatibilityHandler uploadCompatibilityHandlerObject;

        /// <summary>
        /// Initializes a new instance of the <see cref="UploadDrive" /> class.
        /// </summary>
        /// <param name="serviceOwner">The service owner.</param>
        public UploadDrive(IDeviceBrick serviceOwner)
            : base(UploadDeviceServiceId, serviceOwner)
        {
            // The parameter manager brick is looked up under the kernel domain id plus the model
            // path; when it is absent the port is built with null, so later calls on the port must
            // tolerate a missing model.
            ParametersManagerBrick dmiTranslater = this.SystemDeviceBrick.Kernel.ElementsProvider.ContainsElement(this.SystemDeviceBrick.Kernel.DomainId + ParamModel) ? this.SystemDeviceBrick.Kernel.ElementsProvider.GetElement<ParametersManagerBrick>(this.SystemDeviceBrick.Kernel.DomainId + ParamModel) : null;

            this.atsBasicParameterManagerPort = new AtlasParametersManagerPort(dmiTranslater, dmiTranslater);

            this.uploadCompatibilityHandlerObject = new UploadCompatibilityHandler(this.SystemDeviceBrick, this.atsBasicParameterManagerPort);
        }

        /// <summary>
        /// Executes the service with the given arguments
        /// </summary>
        /// <param name="arguments">The argument list</param>
        /// <returns>
        /// An array holding whether the upload succeeded
        /// </returns>
        protected override object[] DoExecute(params object[] arguments)
        {
            try
            {
                // Flags are reset on each run because the same instance can execute again; a stale
                // true would make EndExecute validate and count a failed upload.
                this.uploadSucceed = false;
                this.isRefreshExecuted = true;

                this.ReadSignatureBeforeUpload();

                // Nothing is read from the device unless firmware compatibility passes; the result
                // then stays false.
                if (this.uploadCompatibilityHandlerObject != null && this.uploadCompatibilityHandlerObject.CheckForFirmwareCompatibility())
                {
                    this.connectMode = this.CurrentUcAttribute?.AsString();

                    bool isSecondSession = new DeviceStatusHandler(this.DeviceBrickInstance, this.SystemDeviceBrick).IsSecondSession();

                    // Both branches load the same way; the Workshop second-session path only shows
                    // an extra operation label first.
                    if (this.kernel?.DtmMode == KernelInterfaces.Architecture.DtmMode.Workshop && isSecondSession)
                    {
                        this.UpdateCurrentOperationLabel(Properties.Resource.UploadParameters);
                        this.uploadSucceed = this.LoadFromDevice();
                    }
                    else
                    {
                        this.uploadSucceed = this.LoadFromDevice();
                    }

                    if (this.uploadSucceed)
                    {
                        // The device name is pushed to the model only after a successful load so a
                        // partial upload never renames the device.
                        new DeviceNameDataHandler(this.SystemDeviceBrick).UpdateDeviceNameToModel();
                    }
                }
            }
            catch (Exception)
            {
            }

            return new object[] { this.uploadSucceed };
        }

        /// <summary>
        /// Performs the pre-execute operation
        /// </summary>
        /// <returns>
        /// The result of the base pre-execute operation
        /// </returns>
        public override bool BeforeExecute()
        {
            bool beforeExecute = false;

            try
            {
                beforeExecute = base.BeforeExecute();

                this.UpdateProgressDocument();

                this.UpdateCurrentOperationLabel(Properties.Resource.UploadingParameters);

                // Consistency checks are suspended while values arrive one by one and re-enabled
                // in EndExecute, which always runs through its finally block.
                this.atsBasicParameterManagerPort?.DisableConsistency();
            }
            catch (Exception)
            {
            }

            return beforeExecute;
        }

        /// <summary>
        /// Performs the post-execute operation
        /// </summary>
        public override void EndExecute()
        {
            IAttribute uploadInProgressAttribute = null;
            try
            {
                uploadInProgressAttribute = this.SystemDeviceBrick?.ExtraDataParametersManager?.GetAttribute("MDL#Environment|CFG#States|CFG#ApplicativeStates|ATB#UploadInProgress");

                // The upload-in-progress flag is set here and cleared further down (or in the
                // catch when a step throws), so observers see the whole post-processing as part
                // of the upload.
                uploadInProgressAttribute?.ChangeFrom(this, true, true);

                this.atsBasicParameterManagerPort?.EnableConsistency();

                if (this.uploadSucceed)
                {
                    bool isDriveValidated = false;

                    // Configuration counters are incremented only when the upload succeeded,
                    // refresh ran and the signature check after upload passes.
                    isDriveValidated = this.ValidateDriveSignatureAfterUpload();

                    if (this.isRefreshExecuted && this.DeviceBrickInstance != null)
                    {
                        if (isDriveValidated)
                        {
                            DeviceConfigurationCountersImpl.DeviceConfigStateCounterUtility.UpdateDeviceConfigCounters(this.DeviceBrickInstance, DeviceConfigurationCountersImpl.DeviceConfigStateCounterUtility.StateOperation.Increment);
                        }
                    }
                }

                this.UpdateCurrentOperationLabel(Properties.Resource.CheckingDriveStatus);

                this.UpdateCurrentOperationLabel(string.Empty);

                if (uploadInProgressAttribute != null)
                {
                    uploadInProgressAttribute.ChangeFrom(this, false, true);
                }

                this.EndExecuteSecurityService("UploadSecurityServices");
                return;
            }
            catch (Exception)
            {
                uploadInProgressAttribute?.ChangeFrom(this, false, true);
                return;
            }
            finally
            {
                // The base post-execute runs even when an exception skipped the security service
                // above.
                base.EndExecute();
            }
        }

        /// <summary>
        /// Loads from device.
        /// </summary>
        /// <returns>True if upload operation is success else false</returns>
        private bool LoadFromDevice()
        {
            // Progress starts at 1 rather than 0 so the bar shows activity before the first bytes
            // arrive.
            this.uploadSucceed = false;
            this.ProgressValue = 1;
            string fileFailedArea = string.Empty;
            try
            {
                fileFailedArea = this.UploadOperation(fileFailedArea);

                // Files are encoded into the model only after the package has been unzipped and
                // decoded, since the dictionaries read here are filled by those steps.
                this.InvokingFileEncoders(ref fileFailedArea);
            }
            catch (Exception exception)
            {
                this.uploadSucceed = false;
                // fileFailedArea still names the step or file that was running, and goes into the
                // error dialog text.
                this.DeviceBrickInstance?.functionManager?.DisplayComplexDialogBoxNoBorder("ErrorMessageDialog", "Error2001", " ", this.GetMoreInformationMessage(exception.StackTrace, fileFailedArea));
            }

            return this.uploadSucceed;
        }

        /// <summary>
        /// Invokings the file encoders.
        /// </summary>
        /// <param name="fileFailedArea">The file failed area parameter in which invoke read operation failed.</param>
        private void InvokingFileEncoders(ref string fileFailedArea)
        {
            if (this.DictionaryOfFileNameAndData != null)
            {
                foreach (KeyValuePair<string, byte[]> keyValueOfFileNameAndData in this.DictionaryOfFileNameAndData)
                {
                    string fileName = null;
                    string filepath = null;
                    string serverId = keyValueOfFileNameAndData.Key;
                    // The current key is recorded before parsing so a throw during this file
                    // reports its name; it is cleared again once the file is done.
                    fileFailedArea = serverId;
                    if (serverId.Equals("PrdConfigPackCompat.cfg"))
                    {
                        filepath = "PrdConfigPackCompat";
                        fileName = "PrdConfigPackCompat";
                    }
                    else
                    {
                        // Keys such as "Custom/xConf/name.ext" give filepath "Custom/xConf" and
                        // fileName "name"; keys with fewer than three parts or without "Conf" in
                        // the second are skipped.
                        string[] argArr = serverId.Split(new char[1] { '/' });

                        if (argArr[0].Equals("Custom") || argArr[0].Equals("OEM"))
                        {
                            if (argArr[1].Contains("Conf") && (argArr.Length >= 3))
                            {
                                filepath = argArr[0] + "/" + argArr[1];
                                fileName = argArr[2].Split(new char[1] { '.' })[0];
                            }
                        }
                    }

                    if (fileName != null && this.DictionaryOfFileNamesAndTheirVersion.ContainsKey(fileName))
                    {
                        // Only files whose name has a known version are stored; others are
                        // silently ignored.
                        this.DeviceParameterModel.SetFileContent(fileName, this.DictionaryOfFileNamesAndTheirVersion[fileName], keyValueOfFileNameAndData.Value, filepath, this.CurrentUcAttribute.AsString());
                    }

                    fileFailedArea = string.Empty;
                }

                this.ExecuteSecurityService("UploadSecurityServices");

                // Reporting count of count marks progress as complete once all files are encoded.
                this.NotifyProgress(Properties.Resource.UploadingConfigData, this.dictionaryOfFileNamesAndTheirVersionCount, this.dictionaryOfFileNamesAndTheirVersionCount);
            }
        }

        /// <summary>
        /// Method to Show Warning Message
        /// </summary>
        private void ShowWarningMessage()
        {
            if (this.SystemDeviceBrick.IsPS3FDT())
            {
                IAttribute FdtIdentification = this.GetFdtIdentification();

                if (FdtIdentification != null && FdtIdentification.AsString().Contains("Unity"))
                {
                    var msgConf = new RENLAVO.FM.MsgConf(RENLAVO.FM.MsgIco.Info, RENLAVO.FM.MsgStyle.OK, RENLAVO.FM.MsgBt.Yes, Properties.Resource.Message_Title_Upload_Status);

                    var fnMsgConfx = new List<string>
                    {
                        Properties.Resource.Message_Refresh_Warn_EqualData,
                    };

                    (this.SystemDeviceBrick as DeviceBrick).FunctionManager.DisplayMessageDialogBox(msgConf, fnMsgConfx);
                }
                else
                {
                    this.kernel.ServicesManager.NotifyError(ArchitectureLayer.Services.ErrorLevel.Error_Info, Properties.Resource.Message_Refresh_Warn_EqualData);
                }
            }
        }

        /// <summary>
        /// Uploads the operation.
        /// </summary>
        /// <param name="fileFailedArea">The file failed area parameter in which invoke read operation failed.</param>
        /// <returns>the file path in which exception occurred</returns>
        private string UploadOperation(string fileFailedArea)
        {
            this.dictionaryOfFileNamesAndTheirVersionCount = Convert.ToUInt32(this.DictionaryOfFileNamesAndTheirVersion.Count);

            ////not able to save OperateTimeStamp so moved method here
            this.UpdateOperateTimeStampAttribute();

            // A null or empty package leaves uploadSucceed false and the area empty, so no error
            // dialog names a file.
            byte[] confPackagefilecontent = this.UploadConfPackageFile("User:/Drive/Conf/ConfPackage.cfg");
            if (confPackagefilecontent != null && confPackagefilecontent.Length != 0)
            {
                // Each step sets its area name first so a throw inside it is reported with that
                // name.
                fileFailedArea = "ConfPackage.cfg";
                this.UnZipTheConfPackageFile(confPackagefilecontent);
                fileFailedArea = "DecodeThePckAndCompatibilityFiles";
                this.DecodeThePckAndCompatibilityFiles();
                fileFailedArea = string.Empty;

                this.uploadSucceed = true;
            }

            return fileFailedArea;
        }

        /// <summary>
        /// Gets the more information message.
        /// </summary>
        /// <param name="stackTrace">The stack trace.</param>
        /// <param name="failedArea">The failed area.</param>
        /// <returns>the complete information as string incorporating the failed area where error occurred.</returns>
        private string GetMoreInformationMessage(string stackTrace, string failedArea)
        {
            string messageContent = this.FailedReadingFilePath ? Properties.Resource.ErrorReadingFilePath : Properties.Resource.ErrorReadingFile;
            if (this.DictionaryOfFileNameAndData != null)
            {
                foreach (KeyValuePair<string, byte[]> key in this.DictionaryOfFileNameAndData)
                {
                    // Every transferred file name is listed, one per line, before the failed area
                    // and stack trace.
                    messageContent = messageContent + key.Key + "\n";
                }

                if (failedArea != null && !failedArea.Equals(string.Empty))
                {
                    messageContent = messageContent + "\n" + Properties.Resource.Failed_Area + failedArea + "\n";
                }
            }

            messageContent = messageContent + "\n" + Properties.Resource.Stack_Trace + "\n" + stackTrace;

            return messageContent;
        }

        /// <summary>
        /// UploadConfPackageFile method is used to upload the Conf Package File from Drive
        /// </summary>
        /// <param name="confPackageFilePath">The Conf package file path parameter.</param>
        /// <returns>Byte array of Conf Package file contents</returns>
        private byte[] UploadConfPackageFile(string confPackageFilePath)
        {
            var fileTransferArgs = new FileTransfert.FileTransferArgs
            {
                FileOpenMode = "r",
                FilePath = confPackageFilePath,
                OperationAborted = false,
            };

            // The notifier thread polls UploadFileExecutionCompleted and reports progress while
            // the blocking transfer runs on this thread.
            var uploadProgressNotifier = new Thread(this.NotifyUploadProgressStatus);
            uploadProgressNotifier.Start(fileTransferArgs);
            return this.UploadConfPackageFile(fileTransferArgs);
        }

        /// <summary>
        /// Notifies the progress of the upload.
        /// </summary>
        /// <param name="args">The file transfer message parameter.</param>
        private void NotifyUploadProgressStatus(object args)
        {
            var fileTransferArgs = args as FileTransfert.FileTransferArgs;
            // The expected package size is 2699 bytes plus 60, giving 2759.
            const uint confPackageFileSize = 2699 + 60; //// Add 60 to compensate the missing bytes on the drive side (checksum)
            if (fileTransferArgs != null)
            {
                while (!this.UploadFileExecutionCompleted)
                {
                    // Progress scales bytes transferred to the file count: with 10 files and 1380
                    // bytes, 10 * 1380 / 2759 = 5. The loop has no delay, so it reports
                    // continuously until the transfer completes.
                    uint progressValue = (this.dictionaryOfFileNamesAndTheirVersionCount * fileTransferArgs.NumberOfByteTransferred) / confPackageFileSize;
                    this.NotifyProgress(Properties.Resource.UploadingConfigData, this.dictionaryOfFileNamesAndTheirVersionCount, progressValue);
                }
            }
        }
    }
}
