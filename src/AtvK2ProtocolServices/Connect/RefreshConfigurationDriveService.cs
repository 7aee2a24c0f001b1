/*
 * Uploads the drive's configuration package into the DTM parameter model. BeforeExecute prepares
 * progress display, disables model consistency and prepares the Ethernet service; DoExecute takes
 * the use case from its first argument and calls RefreshConfiguration. That method may stop early
 * on the Ethernet check; otherwise it reads ConfPackage.cfg, unzips and decodes it, writes each
 * recognised file into the model and reports success. EndExecute re-enables consistency, runs
 * counter and post-upload work when the refresh succeeded, resets the progress display and always
 * ends with the base EndExecute.
 */
using System;
using System.Collections.Generic;
using ArchitectureLayer.Services;
using AtvK2BaseProtocolService;
using AtvK2ProtocolServices.Common;
using FMP.FileTransfert;
using ParametersManager.Architecture;
using ParametersManager.Valorizations.Attributes;
using RENLAVO.SysDev.Architecture;
using AtvK2ProtocolServices.Properties;
using CommonDtmShared.DeviceConfigurationCountersImpl;
using ATVK2SystemServices.ServiceHelper;

namespace AtvK2ProtocolServices.Connect
{
    /// <summary>
    /// Refresh configuration Service. This service upload parameters from the drive
    /// and downloads them to DTM and then refresh parameters to the drive
    /// </summary>
    public class RefreshConfigurationDriveService : ConfigurationTransferK2Service
    {
        #region Private Attributes

        /// <summary>
        /// Found through the extra-data manager in BeforeExecute; stays null when that manager or
        /// element is absent, and every use is null-conditional.
        /// </summary>
        private Int16Attribute _progressBarValueAttribute;
        private BooleanAttribute _progressBarRollingModeAttr;
        private readonly K2ParametersManager.K2ParametersManagerPort _k2ParameterManagerPort;
        private const int _progressInitialValue = 0;
        private const int _resultLengthThree = 3;
        private const int _resultLengthSix = 6;
        private const int _resultLengthOne = 1;
        /// <summary>
        /// Written by DoExecute and read by EndExecute to decide whether post-upload work runs.
        /// </summary>
        private bool _refreshSucceed;
        private const string PARAMETER_VALUES_TO_UPDATE_FROM_DRIVE_GROUP = "ParameterValuesToUpdateFromDrive";
        #endregion

        #region Constructor
        /// <summary>
        /// Reset to true at the start of each DoExecute and cleared when the Ethernet check stops
        /// the upload, which skips the configuration counter update.
        /// </summary>
        private bool _isRefreshExecuted = true;
        /// <summary>
        /// Use case from the first argument; OnlineCompare changes the unsynchronized path, and an
        /// empty value allows the success message.
        /// </summary>
        private string _currentUc = string.Empty;
        public RefreshConfigurationDriveService(IDeviceBrick serviceOwner) : base("RefreshConfigurationDevice", serviceOwner)
        {
            var deviceParameterModelId = SystemDeviceBrick.Kernel.DomainId + "#DEV#Drive#DeviceModule.CD.ParameterModel";
            // The model brick may be missing, in which case the port wraps null.
            ParametersManagerBrick deviceParameterModel = SystemDeviceBrick.Kernel.ElementsProvider.ContainsElement(deviceParameterModelId) ? SystemDeviceBrick.Kernel.ElementsProvider.GetElement<ParametersManagerBrick>(deviceParameterModelId) : null;
            _k2ParameterManagerPort = new K2ParametersManager.K2ParametersManagerPort(deviceParameterModel, deviceParameterModel);
        }
        #endregion

        #region Public Methods

        /// <summary>
        ///  Performs treatments needs to be done during the execution of the service.
        /// </summary>
        /// <returns>Success</returns>
        public override bool BeforeExecute()
        {
            var success = false;
            try
            {
                // Base preparation and the progress document come before the label so the label
                // lands in the updated document.
                base.BeforeExecute();
                base.UpdateProgressDocument();
                base.UpdateCurrentOperationLabel(Resources.RefreshingData);
                if (SystemDeviceBrick != null && SystemDeviceBrick.ExtraDataParametersManager != null)
                {
                    _progressBarValueAttribute = SystemDeviceBrick.ExtraDataParametersManager.GetElement("MDL#Environment|CFG#DTMStatusBar|PRM#ProgressAction_Area|ATB#progressBar.Value") as Int16Attribute;
                    _progressBarRollingModeAttr = SystemDeviceBrick.ExtraDataParametersManager.GetAttribute("MDL#Environment|CFG#DTMStatusBar|PRM#ProgressAction_Area|ATB#progressBar.UseRollingMode") as BooleanAttribute;
                }
                // Consistency stays disabled for the whole upload and is restored first thing in
                // EndExecute.
                _k2ParameterManagerPort?.DisableConsistency();

                BeforeExecuteEthernetService("AdvancedEthernetService", null);

                success = true;
            }
            catch (Exception exception)
            {
                // Nothing to do
            }
            return success;
        }

        /// <summary>
        ///  Performs treatments needs to be done in the service at the end of its execution.
        /// </summary>
        public override void EndExecute()
        {
            try
            {           
                // Restored before post-upload work so that work sees a consistent model.
                _k2ParameterManagerPort?.EnableConsistency();
                if (_refreshSucceed)
                {
                    var signatureValidation = ValidateDriveSignatureAfterUpload();
                    // Counters move to the upload state only when the upload actually ran and the
                    // drive signature matched after it.
                    if (DeviceBrickInstance != null && _isRefreshExecuted && signatureValidation)
                    {
                        DeviceConfigStateCounterUtility.UpdateDeviceConfigCounters(DeviceBrickInstance, DeviceConfigStateCounterUtility.StateOperation.Upload);
                    }

                    var readParamsUtility = new ReadParamsUtility();
                    // Post-upload reads here use an empty use case; the OnlineCompare path runs
                    // its own call inside RefreshDtmIfRequired.
                    readParamsUtility.PostUpload(DeviceBrickInstance, PARAMETER_VALUES_TO_UPDATE_FROM_DRIVE_GROUP, string.Empty);
                }
                base.UpdateCurrentOperationLabel(string.Empty);
                _progressBarValueAttribute?.ChangeFromString(this, _progressInitialValue.ToString());
                _progressBarRollingModeAttr?.ChangeFrom(this, false);
                EndExecuteSecurityService("UploadSecurityServices", null);
            }
            catch (Exception exception)
            {
                //Nothing to do
            }
            finally
            {
                // Runs even when the cleanup above throws.
                base.EndExecute();          
            }
        }
        #endregion Public Methods

        #region Protected Methods

        protected override object[] DoExecute(params object[] arguments)
        {
            try
            {
                // Cleared first so an exception before RefreshConfiguration reports false.
                _refreshSucceed = false;
                ReadSignatureBeforeUpload();
                var currentUcIndex = 0;
                var currentUcInArgument = 0;
                // Taken only when the first argument is a string: {"OnlineCompare"} gives
                // OnlineCompare, {5} or no arguments give an empty string.
                _currentUc = arguments != null && arguments.Length > currentUcIndex && arguments[currentUcInArgument] as string != null ? arguments[currentUcInArgument] as string : string.Empty;
                _isRefreshExecuted = true;
                // Rolling mode is switched off again in EndExecute.
                _progressBarRollingModeAttr?.ChangeFrom(this, true);
                _refreshSucceed = RefreshConfiguration();
            }
            catch (Exception exception)
            {
                //Nothing to do
            }
            return new object[] { _refreshSucceed };
        }

        #endregion Protected Methods

        #region Private methods

        private bool RefreshConfiguration()
        {
            var refreshSucceed = false;          
            var dtmSynchronized = SystemDeviceBrick.ExtraDataParametersManager.GetElement("MDL#Environment|CFG#States|CFG#ApplicativeStates|PRM#DtmSynchronized|ATB#value") as IAttribute;

            // Only a null result, meaning nothing was decided on the Ethernet side, lets the
            // upload proceed; a decided refresh reports its decision.
            var decision = RefreshDtmIfRequired(dtmSynchronized);
            // Only a null decision continues with the file upload; a decided value is returned as
            // the result.
            if (decision == null)
            {
                NotifyProgress(Resources.RefreshingData, 0, 0);

                var fileTransfertArgs = new FileTransferArgs
                {
                    FileOpenMode = "r",
                    FilePath = "User:/Drive/Conf/ConfPackage.cfg",
                    OperationAborted = false
                };
                var uploadedFileContent = UploadConfPackageFile(fileTransfertArgs);
                // The operate timestamp is updated even when the upload returned nothing.
                UpdateOperateTimeStampAttribute();
                // An empty or missing package leaves the result false, but EncodeData and the
                // notification step still run.
                if (uploadedFileContent != null && uploadedFileContent.Length > 0)
                {
                    UnZipTheConfPackageFile(uploadedFileContent);
                    DecodeThePckAndCompatibilityFiles();
                    refreshSucceed = true;
                }

                EncodeData();

                NotifyIfRefreshSucceeded(refreshSucceed);

                if (refreshSucceed)
                {
                    // The device name is copied into the model only after a successful refresh.
                    var deviceNameDataHandler = new DeviceNameDataHandler(SystemDeviceBrick);
                    deviceNameDataHandler.UpdateDeviceNameToModel();
                }
            }
            else
            {
                refreshSucceed = decision.Value;
            }
            
            return refreshSucceed;
        }

        /// <summary>
        /// Only acts when DtmSynchronized is missing or not SYNC; a synchronized DTM always gets
        /// null and proceeds to upload.
        /// </summary>
        private bool? RefreshDtmIfRequired(IAttribute dtmSynchronized)
        {
            // Null means continue with the upload; true (equal data) or false means stop, and the
            // caller reports it.
            bool? isRefresedSucceed = null;
            var isIpAddressSameAsModbusTcpEstablishment = false;
            var isIpAddressSameBetweenDtmAndDrive = true;

            if (dtmSynchronized?.AsString().Equals("SYNC", StringComparison.OrdinalIgnoreCase) != true)
            {
                if (!"OnlineCompare".Equals(_currentUc))
                {
                    var refreshDtmResult = ExecuteEtherNetService(
                         "AdvancedEthernetService", new object[] { "ValidateUploadRefresh" });
                    // The Ethernet result must hold two booleans; otherwise the defaults (not same
                    // as Modbus TCP, same between DTM and drive) match neither branch and the
                    // upload continues.
                    if (refreshDtmResult != null && refreshDtmResult.Length >= 2 &&
                        refreshDtmResult[0] is bool sameBetweenDtmAndDrive && refreshDtmResult[1] is bool sameAsModbusTcpEstablishment)
                    {
                        isIpAddressSameBetweenDtmAndDrive = sameBetweenDtmAndDrive;
                        isIpAddressSameAsModbusTcpEstablishment = sameAsModbusTcpEstablishment;
                    }

                    // Both checks false: the equal-data warning is shown only on PS3FDT, and the
                    // stop is reported as success without uploading.
                    if (!isIpAddressSameAsModbusTcpEstablishment && !isIpAddressSameBetweenDtmAndDrive)
                    {
                        if (SystemDeviceBrick.IsPS3FDT())
                        {
                            if (GetFdtIdentification() != null && !GetFdtIdentification().AsString().Contains("Unity"))
                            {
                                var doMsgConfig = new RENLAVO.FM.MsgConf(RENLAVO.FM.MsgIco.Warning, RENLAVO.FM.MsgStyle.Modal, RENLAVO.FM.MsgBt.OC, Resources.Message_Title_Refresh_Status);
                                List<string> dialogboxMessage = new List<string>() { Resources.Message_Refresh_Warn_EqualData };
                                SystemDeviceBrick.FunctionManager.DisplayMessageDialogBox(doMsgConfig, dialogboxMessage);
                            }
                            else
                            {
                                kernel.ServicesManager.NotifyError(ErrorLevel.Warning, Resources.Message_Refresh_Warn_EqualData);
                            }
                        }
                        _isRefreshExecuted = false;
                        isRefresedSucceed = true;
                    }
                    else if (isIpAddressSameAsModbusTcpEstablishment)
                    {
                        _isRefreshExecuted = false;
                        isRefresedSucceed = false;
                    }
                }
                else
                {
                    // The OnlineCompare use case skips the Ethernet check, runs post-upload reads
                    // with its use case and still continues to the upload.
                    var readParamsUtility = new ReadParamsUtility();
                    readParamsUtility.PostUpload(DeviceBrickInstance, PARAMETER_VALUES_TO_UPDATE_FROM_DRIVE_GROUP, _currentUc);
                }
            }

            return isRefresedSucceed;
        }

        /// <summary>
        /// Maps each uploaded file name to a model key and library id; files without a key whose
        /// version is known are not written to the model.
        /// </summary>
        private void EncodeData()
        {
            if (DictionaryOfFileNamesAndTheirVersion != null && DictionaryOfFileNameAndData != null)
            {
                foreach (var uploadFile in DictionaryOfFileNameAndData)
                {
                    string key = null;
                    string libraryId = null;
                    var uploadFileKey = uploadFile.Key;
                    if (uploadFileKey.Equals("PrdConfigPackCompat.cfg"))
                    {
                        libraryId = "PrdConfigPackCompat";
                        key = "PrdConfigPackCompat";
                    }
                    else
                    {
                        // Custom/MyConf/Param.xml gives library Custom/MyConf and key Param; the
                        // key is the third segment up to its first dot.
                        var keyValue = uploadFileKey.Split('/');
                        if ((keyValue.Length >= 3 && keyValue[0].Equals("Custom", StringComparison.InvariantCultureIgnoreCase) || keyValue[0].Equals("OEM", StringComparison.InvariantCultureIgnoreCase)) && keyValue[1].Contains("Conf"))
                        {
                            libraryId = $"{keyValue[0]}/{keyValue[1]}";
                            key = keyValue[2].Split('.')[0];
                        }
                        // Refresh New Eth Config File [BEGIN] 
                        else if (keyValue.Length >= 1 && keyValue[0].Equals("Modules", StringComparison.InvariantCultureIgnoreCase) && keyValue.Length >= 6 && (keyValue[3].Equals("ADV", StringComparison.InvariantCultureIgnoreCase)) && keyValue[5].Equals("Config.eth", StringComparison.InvariantCultureIgnoreCase))
                        {
                            ExecuteEtherNetService("AdvancedEthernetService", new object[] { "UploadRefreshEthernet", "CommOptionCfg", uploadFile.Value });
                        }
                        // Refresh New Eth Config File [END]
                    }
                    if (key != null && DictionaryOfFileNamesAndTheirVersion.ContainsKey(key))
                    {
                        DeviceParameterModel.SetFileContent(key, DictionaryOfFileNamesAndTheirVersion[key], uploadFile.Value, libraryId, _currentUc);
                    }
                }
                // [BZ5337104 Issue on Security Refresh Activation] - START
                ExecuteSecurityService("UploadSecurityServices");
                // [BZ5337104 Issue on Security Refresh Activation] - END
            }
        }

        /// <summary>
        /// The success message appears only when not on PS3FDT and no use case was given; it is a
        /// dialog when the FDT identification exists and lacks the checked text, otherwise an
        /// information notification.
        /// </summary>
        private void NotifyIfRefreshSucceeded(bool refreshSucceedStatus)
        {
            if (refreshSucceedStatus == true)
            {
                if (!SystemDeviceBrick.IsPS3FDT())
                {
                    if (string.IsNullOrEmpty(_currentUc))
                    {
                        if (GetFdtIdentification() != null && !GetFdtIdentification().AsString().Contains("Unity"))
                        {
                            var doMsgConfig = new RENLAVO.FM.MsgConf(RENLAVO.FM.MsgIco.Information, RENLAVO.FM.MsgStyle.Modal, RENLAVO.FM.MsgBt.OC, Resources.Message_Title_Refresh_Status);
                            List<string> dialogboxMessage = new List<string>() { Resources.Message_Refresh_SuccessFul };
                            SystemDeviceBrick.FunctionManager.DisplayMessageDialogBox(doMsgConfig, dialogboxMessage);
                        }
                        else
                        {
                            kernel.ServicesManager.NotifyError(ErrorLevel.Information, Resources.Message_Refresh_SuccessFul);
                        }
                    }
                }
            }
        }

        #endregion
    }
}
