/*
 * Uploads the drive's configuration package and loads its files into the parameter model.
 * BeforeExecute prepares the progress bar attributes, disables parameter consistency and readies
 * both Ethernet services. DoExecute runs the refresh. EndExecute re-enables consistency, may
 * update the config counters and resets the progress display. Before uploading, the Ethernet
 * services are asked whether a refresh is needed, and their answer can skip or cancel the upload.
 * The fields _refreshSucceed, _isRefreshExecuted and _currentUc carry the outcome and the use case
 * from DoExecute to the helpers and to EndExecute.
 */
using System;
using System.Collections.Generic;
using AtsOptimumBaseProtocolService.Base;
using AtsOptimumParameterManager;
using AtsOptimumProtocolServices.Properties;
using CommonDtmFunctions;
using CommonDtmShared;
using CommonDtmShared.DeviceConfigurationCountersImpl;
using RENLAVO.FM;
using RENLAVO.SysDev.Architecture;
using ParametersManager.Architecture;
using ParametersManager.Valorizations.Attributes;

using DeviceNameDataHandler = AtsBasicSystemServices.DeviceNameDataHandler;

namespace AtsOptimumProtocolServices.Connect
{
    public class RefreshConfigurationDriveService : ConfigurationTransferAtlasService
    {
        /// <summary>
        /// Progress bar attributes are fetched in BeforeExecute and stay null without an extra-data
        /// parameters manager, so every use of them is null-conditional.
        /// </summary>
        private Int16Attribute _progressBarValueAttribute;
        private BooleanAttribute _progressBarRollingModeAttr;
        private readonly AtlasParametersManagerPort _atsOptimumParameterManagerPort;
       
        /// <summary>
        /// Holds the value DoExecute returns and gates signature validation in EndExecute; it is
        /// also true when a drive with equal data was skipped.
        /// </summary>
        private bool _refreshSucceed;
        /// <summary>
        /// Cleared when the upload is skipped or cancelled, so EndExecute then leaves the config
        /// counters alone even if _refreshSucceed is true.
        /// </summary>
        private bool _isRefreshExecuted = true;
        /// <summary>
        /// Use case taken from the first DoExecute argument: exactly OnlineCompare bypasses the
        /// refresh check, and any non-empty value suppresses the success message.
        /// </summary>
        private string _currentUc = string.Empty;
        #region Constructor/Destructor
        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="serviceOwner"></param>
        public RefreshConfigurationDriveService(IDeviceBrick serviceOwner)
            : base("RefreshConfigurationDevice", serviceOwner)
        {
            // Looks up the drive's parameter model by its domain-qualified key; if it is not
            // registered, the port gets null for both of its arguments.
            var parametersManagerBrick = SystemDeviceBrick.Kernel.ElementsProvider.ContainsElement(SystemDeviceBrick.Kernel.DomainId + "#DEV#Drive#DeviceModule.CD.ParameterModel")
                                             ? SystemDeviceBrick.Kernel.ElementsProvider.GetElement<ParametersManagerBrick>(SystemDeviceBrick.Kernel.DomainId + "#DEV#Drive#DeviceModule.CD.ParameterModel")
                                             : null;
            _atsOptimumParameterManagerPort = new AtlasParametersManagerPort(parametersManagerBrick, parametersManagerBrick);
        }
        /// <summary>
        /// BeforeExecute
        /// </summary>
        public override bool BeforeExecute()
        {
            var executeResult = false;
            // Exceptions are swallowed: a failure after base.BeforeExecute still returns that
            // call's result, and a failure inside it returns false.
            try
            {
                executeResult = base.BeforeExecute();
                UpdateProgressDocument();
                UpdateCurrentOperationLabel(Resources.RefreshingData);
                if (SystemDeviceBrick?.ExtraDataParametersManager != null)
                {
                    _progressBarValueAttribute = SystemDeviceBrick.ExtraDataParametersManager.GetElement("MDL#Environment|CFG#DTMStatusBar|PRM#ProgressAction_Area|ATB#progressBar.Value") as Int16Attribute;
                    _progressBarRollingModeAttr = SystemDeviceBrick.ExtraDataParametersManager.GetAttribute("MDL#Environment|CFG#DTMStatusBar|PRM#ProgressAction_Area|ATB#progressBar.UseRollingMode") as BooleanAttribute;
                }
                // Consistency stays off for the whole execution and is turned back on first thing
                // in EndExecute.
                _atsOptimumParameterManagerPort?.DisableConsistency();
                BeforeExecuteEthernetService("EmbeddedEthernetService");
                BeforeExecuteEthernetService("AdvancedEthernetService");
            }
            catch (Exception) { }
            return executeResult;
        }
        public override void EndExecute()
        {
            try
            {
                _atsOptimumParameterManagerPort?.EnableConsistency();
                if (_refreshSucceed)
                {
                    // The signature is validated only after a refresh that succeeded or was
                    // skipped as equal. Counters change only when an upload really ran and this
                    // check passed.
                    var status = ValidateDriveSignatureAfterUpload();
                    if (DeviceBrickInstance != null && _isRefreshExecuted && status)
                    {
                        DeviceConfigStateCounterUtility.UpdateDeviceConfigCounters(DeviceBrickInstance,
                            DeviceConfigStateCounterUtility.StateOperation.RefreshConfig);
                    }
                }
                UpdateCurrentOperationLabel(string.Empty);
                // Resets progress to 0 and stops rolling mode, undoing the switch made in
                // DoExecute.
                _progressBarValueAttribute?.ChangeFromString(this, Convert.ToString(0), true);
                _progressBarRollingModeAttr?.ChangeFrom(this, false, true);
                EndExecuteSecurityService("UploadSecurityServices");
            }
            catch (Exception) { }
            finally
            {
                // base.EndExecute runs even when a step above throws.
                base.EndExecute();
            }
        }
        #endregion

        #region private implementation
        /// <summary>
        /// DoExecute
        /// </summary>
        protected override object[] DoExecute(params object[] arguments)
        {
            try
            {
                // Reset first so that an exception below leaves the result false.
                _refreshSucceed = false;
                ReadSignatureBeforeUpload();
                var argumentIndex = 0;
                const int stringParameterIndex = 0;
                // Only a string in the first argument is used; null arguments, an empty array or a
                // non-string all give an empty use case.
                _currentUc = (arguments != null && arguments.Length > argumentIndex) ? arguments[stringParameterIndex] as string ?? string.Empty : string.Empty;
                // Re-armed on each run because RefreshDtmIfRequired may clear it.
                _isRefreshExecuted = true;
                _progressBarRollingModeAttr?.ChangeFrom(this, true, true);
                _refreshSucceed = RefreshConfiguration();
            }
            catch (Exception) { }
            // Always a one-element array holding the refresh outcome.
            return new object[] { _refreshSucceed };
        }
        private bool RefreshConfiguration()
        {
            bool status = false;
            var dtmSynchronized = SystemDeviceBrick.ExtraDataParametersManager.GetElement("MDL#Environment|CFG#States|CFG#ApplicativeStates|PRM#DtmSynchronized|ATB#value") as IAttribute;
            // A null decision means the upload must go ahead; true or false is the final result
            // without any upload.
            var decision = RefreshDtmIfRequired(dtmSynchronized);
            if (!decision.HasValue)
            {
                NotifyProgress(Resources.RefreshingData, 0, 0);
                var fileArgs = new FMP.FileTransfert.FileTransferArgs
                {
                    FileOpenMode = "r",
                    FilePath = "User:/Drive/Conf/ConfPackage.cfg",
                    OperationAborted = false
                };
                byte[] buffer = UploadConfPackageFile(fileArgs);
                //update the operate time stamp attribute
                UpdateOperateTimeStampAttribute();
                // A null or empty buffer leaves status false, yet EncodeData and the notification
                // below still run.
                if (buffer != null && buffer.Length > 0)
                {
                    UnZipTheConfPackageFile(buffer);
                    DecodeThePckAndCompatibilityFiles();
                    status = true;
                }
                // Runs on both paths and writes whatever file data the dictionaries hold into the
                // model.
                EncodeData();
                NotifyIfRefreshSucceeded(status);
                //Update Device Name after refresh
                if (status)
                {
                    var deviceNameDataHandler = new DeviceNameDataHandler(SystemDeviceBrick);
                    deviceNameDataHandler.UpdateDeviceNameToModel();
                }
            }
            else
            {
                // True here means the data was equal and nothing was uploaded; false means the
                // refresh was cancelled.
                status = decision.Value;
            }
            return status;
        }

        private bool? RefreshDtmIfRequired(IAttribute dtmSynchronized)
        {
            var decision = default(bool?);
            var isPCNotMatched = false;
            var isLCSIdentical = false;
            // The services are consulted only when the attribute is missing or not SYNC
            // (case-insensitive) and the use case is not exactly OnlineCompare; otherwise the
            // decision stays null and the upload runs.
            if ((dtmSynchronized == null || !dtmSynchronized.AsString().Equals("SYNC", StringComparison.OrdinalIgnoreCase)) && !"OnlineCompare".Equals(_currentUc))
            {
                var embeddedIsLCSIdenticalOrPcNotMatchedResult = ExecuteEtherNetService("EmbeddedEthernetService", "ValidateUploadRefresh");
                // A reply is used only if it has at least two entries and both are bool; anything
                // else leaves the flags false.
                if (embeddedIsLCSIdenticalOrPcNotMatchedResult != null && embeddedIsLCSIdenticalOrPcNotMatchedResult.Length >= 2)
                {
                    if (embeddedIsLCSIdenticalOrPcNotMatchedResult[0] is bool isEmbeddedLcsIdentical)
                    {
                        if (embeddedIsLCSIdenticalOrPcNotMatchedResult[1] is bool isEmbeddedPcNotMatched)
                        {
                            isLCSIdentical = isEmbeddedLcsIdentical;
                            isPCNotMatched = isEmbeddedPcNotMatched;
                        }
                    }
                }
                // The advanced service is asked only if the embedded one reported no mismatch, and
                // a valid reply from it overwrites both flags. Example: embedded [true, false]
                // then advanced [false, false] ends with both false, so the upload is skipped as
                // equal.
                if (!isPCNotMatched)
                {
                    var advancedIsLCSIdenticalOrPcNotMatchedResult = ExecuteEtherNetService("AdvancedEthernetService", "ValidateUploadRefresh");
                    if (advancedIsLCSIdenticalOrPcNotMatchedResult != null && advancedIsLCSIdenticalOrPcNotMatchedResult.Length >= 2)
                    {
                        if (advancedIsLCSIdenticalOrPcNotMatchedResult[0] is bool isAdvancedLcsIdentical)
                        {
                            if (advancedIsLCSIdenticalOrPcNotMatchedResult[1] is bool isAdvancedPcNotMatched)
                            {
                                isLCSIdentical = isAdvancedLcsIdentical;
                                isPCNotMatched = isAdvancedPcNotMatched;
                            }
                        }
                    }
                }
                // isLCSIdentical holds the services' "go on with the refresh" answer and
                // isPCNotMatched their "user cancelled"; with neither, the data is equal and the
                // upload is skipped.
                if (!isPCNotMatched && !isLCSIdentical)
                {
                    // The equal-data notice is shown only in PS3FDT mode. It appears as a modal
                    // dialog when the FDT identification exists and lacks Unity; otherwise it is
                    // sent as an informational error notification.
                    if (SystemDeviceBrick.IsPS3FDT())
                    {
                        if (GetFdtIdentification() != null && !GetFdtIdentification().AsString().Contains("Unity"))
                        {
                            var msgConf = new MsgConf(MsgIco.eNONE, MsgStyle.eModal, MsgBt.eOK, Resources.Message_Title_Refresh_Status);
                            var message = new List<string> { Resources.Message_Refresh_Warn_EqualData };
                            SystemDeviceBrick.FunctionManager.DisplayMessageDialogBox(msgConf, message);
                        }
                        else
                        {
                            kernel.ServicesManager.NotifyError(ArchitectureLayer.Services.ErrorLevel.INF, Resources.Message_Refresh_Warn_EqualData);
                        }
                    }
                    // A skip for equal data counts as success (true) but not as an executed
                    // refresh.
                    _isRefreshExecuted = false;
                    decision = true;
                }
                else if (isPCNotMatched)
                {
                    // A mismatch cancels with false. The only remaining case, isLCSIdentical
                    // alone, leaves the decision null so the upload proceeds.
                    _isRefreshExecuted = false;
                    decision = false;
                }
            }
            return decision;
        }
        /// <summary>
        /// Encode data
        /// </summary>
        private void EncodeData()
        {
            // Both dictionaries must exist; otherwise no file is written and the security service
            // is not run.
            if (DictionaryOfFileNamesAndTheirVersion != null && DictionaryOfFileNameAndData != null)
            {
                foreach (KeyValuePair<string, byte[]> keyValue in DictionaryOfFileNameAndData)
                {
                    string fileName = null;
                    string path = null;
                    var key = keyValue.Key;
                    if (key.Equals("PrdConfigPackCompat.cfg"))
                    {
                        path = "PrdConfigPackCompat";
                        fileName = "PrdConfigPackCompat";
                    }
                    else
                    {
                        var keyArray = key.Split('/');
                        // Example: key Custom/Conf/Abc.xyz gives path Custom/Conf and fileName
                        // Abc. A three-part key under any other root, or without Conf in its
                        // second part, gets no name and is not written.
                        if (keyArray.Length == 3 && (keyArray[0].Equals("Custom") || keyArray[0].Equals("OEM")))
                        {
                            if (keyArray[1].Contains("Conf"))
                            {
                                path = keyArray[0] + "/" + keyArray[1];
                                fileName = keyArray[2].Split('.')[0];
                            }
                        }
                        //for Ethernet Communication
                        else if (keyArray.Length >= 1 && keyArray[0].Equals("Modules"))
                        {
                            // Modules entries with BAS or ADV as the fourth segment and Config.eth
                            // as the sixth go to the embedded or advanced Ethernet service instead
                            // of the model, since fileName stays null for them.
                            if (keyArray.Length >= 6 && keyArray[3].Equals("BAS", StringComparison.InvariantCultureIgnoreCase) && keyArray[5].Equals("Config.eth", StringComparison.InvariantCultureIgnoreCase))
                            {
                                ExecuteEtherNetService("EmbeddedEthernetService", "UploadRefreshEthernet", "CommEmbeddedCfg", keyValue.Value);
                            }
                            else if (keyArray.Length >= 6 && keyArray[3].Equals("ADV", StringComparison.InvariantCultureIgnoreCase) && keyArray[5].Equals("Config.eth", StringComparison.InvariantCultureIgnoreCase))
                            {
                                ExecuteEtherNetService("AdvancedEthernetService", "UploadRefreshEthernet", "CommOptionCfg", keyValue.Value);
                            }
                        }
                    }
                    // A file reaches the model only if its name has a known version.
                    if (fileName != null && DictionaryOfFileNamesAndTheirVersion.ContainsKey(fileName))
                    {
                        DeviceParameterModel.SetFileContent(fileName, DictionaryOfFileNamesAndTheirVersion[fileName], keyValue.Value, path, _currentUc);
                    }
                }
                // Runs once after the loop, whatever files were present.
                ExecuteSecurityService("UploadSecurityServices");
            }
        }
        private void NotifyIfRefreshSucceeded(bool refreshSucceedStatus)
        {
            // The success message appears only outside PS3FDT mode and only with an empty use
            // case. It is a modal info dialog unless the FDT identification is missing or contains
            // Unity, in which case a NON-level notification is sent instead.
            if (refreshSucceedStatus && !SystemDeviceBrick.IsPS3FDT() && string.IsNullOrEmpty(_currentUc))
            {
                if (GetFdtIdentification() != null && !GetFdtIdentification().AsString().Contains("Unity"))
                {
                    MsgConf msgConf = new MsgConf(MsgIco.eINFO, MsgStyle.eModal, MsgBt.eOK, Resources.Message_Title_Refresh_Status);
                    var message = new List<string> { Resources.Message_Refresh_SuccessFul };
                    SystemDeviceBrick.FunctionManager.DisplayMessageDialogBox(msgConf, message);
                }
                else
                {
                    kernel.ServicesManager.NotifyError(ArchitectureLayer.Services.ErrorLevel.NON, Resources.Message_Refresh_SuccessFul);
                }
            }
        }
        #endregion
    }
}
