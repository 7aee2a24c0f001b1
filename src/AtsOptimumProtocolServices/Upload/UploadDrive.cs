/*
 * Uploads the drive's configuration package into the parameter model and coordinates the Ethernet
 * and security services around the transfer. BeforeExecute sets up progress, disables parameter
 * consistency and prepares both Ethernet services. DoExecute resets state, records the signature
 * and, once firmware compatibility passes, calls LoadFromDevice, which asks both services whether
 * to refresh before ValidateSignature warns, stops, or reads, unzips and decodes the package.
 * EndExecute re-enables consistency, validates the signature and resets counters based on the
 * _uploadSucceed and _isRefreshExecuted flags left by DoExecute.
 */
using ArchitectureLayer.Architecture.Attributes;
using AtsOptimumBaseProtocolService.Base;
using AtsOptimumParameterManager;
using AtsOptimumProtocolServices.ServicesHandlers;
using CommonDtmShared;
using CommonDtmShared.Common;
using CommonDtmShared.DeviceConfigurationCountersImpl;
using RENLAVO.FM;
using RENLAVO.SysDev.Architecture;
using FMP.FileTransfert;
using ParametersManager.Architecture;
using ParametersManager.Valorizations.Attributes;
using System;
using System.Collections.Generic;
using System.Threading;
using AtsOptimumProtocolServices.Properties;

namespace AtsOptimumProtocolServices.Upload
{
    [DefaultService(true)]
    public class UploadDrive : ConfigurationTransferAtlasService
    {
        #region Dataconstant
        /// <summary>
        /// Name of the embedded Ethernet service; it is queried first for refresh content and
        /// receives Config.eth files under a BAS module path.
        /// </summary>
        private const string EmbeddedEthernetService = "EmbeddedEthernetService";
        /// <summary>
        /// Name of the option-card service; it is queried after the embedded one and receives
        /// Config.eth files under an ADV module path.
        /// </summary>
        private const string TransmissionCard = "AdvancedEthernetService";
        #endregion
        #region Dataconstant

        private const string DriveConfPckPath = "User:/Drive/Conf/ConfPackage.cfg";

        private const string ParameterModelId = "#DEV#Drive#DeviceModule.CD.ParameterModel";

        /// <summary>
        /// Written by DoExecute, LoadFromDevice, ValidateSignature and UploadOperation; EndExecute
        /// reads it to decide whether to validate the signature after upload.
        /// </summary>
        private bool _uploadSucceed;

        /// <summary>
        /// To handle the case where drive is capable of uploading Content but still reports value 
        /// that client need to handle the refresh flow explicitly
        /// </summary>
        private bool _isRefreshExecuted = true;

        /// <summary>
        /// Number of entries in DictionaryOfFileNamesAndTheirVersion, captured by UploadOperation
        /// and used as the progress total.
        /// </summary>
        private uint _dictionaryOfFileNamesAndTheirVersionCount;
        private string _connectMode;
        /// <summary>
        /// Built in Initialize; BeforeExecute disables its consistency and EndExecute enables it
        /// again, so the two calls bracket each upload.
        /// </summary>
        private AtlasParametersManagerPort _atsOptimumParameterManagerPort;
        private UploadCompatibilityHandler _uploadCompatibilityHandlerObject;
        #endregion

        #region Constructor

        public UploadDrive(IDeviceBrick serviceOwner)
            : base("UploadDevice", serviceOwner)
        {
            // Runs in the constructor so the port and compatibility handler exist before
            // BeforeExecute or DoExecute use them.
            Initialize();
        }

        #endregion

        #region Protected

        /// <summary>
        /// Returns a one-element array holding _uploadSucceed; exceptions are swallowed, so the
        /// array carries whatever that flag held when the exception occurred.
        /// </summary>
        protected override object[] DoExecute(params object[] arguments)
        {
            try
            {
                // Both flags are reset per run so EndExecute does not act on an earlier run's
                // outcome.
                _uploadSucceed = false;
                _isRefreshExecuted = true;
                ReadSignatureBeforeUpload();

                // Upload only when the firmware compatibility is validated.
                if (_uploadCompatibilityHandlerObject != null &&
                    _uploadCompatibilityHandlerObject.CheckForFirmwareCompatibility())
                {
                    _connectMode = CurrentUcAttribute?.AsString();
                    // Both branches below call LoadFromDevice; this flag together with online mode
                    // only decides whether the label and device name are also updated.
                    var uploadPermitted =
                        new DeviceStatusHandler(DeviceBrickInstance, SystemDeviceBrick).IsSecondSession();

                    // A null kernel makes this false and falls through to the plain load.
                    if ((kernel?.DtmMode == KernelInterfaces.Architecture.DtmMode.ONLINE) && uploadPermitted)
                    {
                        UpdateCurrentOperationLabel(Properties.Resources.UploadParameters);
                        _uploadSucceed = LoadFromDevice();
                        if (_uploadSucceed)
                        {
                            UpdateDeviceNameToEnvModel();
                        }
                    }
                    else
                    {
                        _uploadSucceed = LoadFromDevice();
                    }
                }
            }
            catch (Exception)
            {
            }
            return new object[] { _uploadSucceed };
        }

        #endregion

        #region public Methods

        /// <summary>
        /// Returns true only when every preparation step completed; base.BeforeExecute runs in the
        /// finally block whatever happens, and its own result is not used.
        /// </summary>
        public override bool BeforeExecute()
        {
            var result = false;
            try
            {
                UpdateProgressDocument();
                UpdateCurrentOperationLabel(Properties.Resources.UploadingParameters);
                _atsOptimumParameterManagerPort?.DisableConsistency();

                BeforeExecuteEthernetService(EmbeddedEthernetService);
                BeforeExecuteEthernetService(TransmissionCard);

                result = true;
            }
            catch (Exception)
            {
            }
            finally
            {
                base.BeforeExecute();
            }

            return result;
        }

        /// <summary>
        /// Runs the post-upload steps while the UploadInProgress attribute is held true; exceptions
        /// are swallowed and base.EndExecute runs last from the finally block.
        /// </summary>
        public override void EndExecute()
        {
            try
            {
                // The inner finally resets this attribute to false even when the consistency,
                // signature or counter steps throw.
                var ucInProgressAttribute = SystemDeviceBrick?.ExtraDataParametersManager?.GetAttribute("MDL#Environment|CFG#States|CFG#ApplicativeStates|ATB#UploadInProgress");
                ucInProgressAttribute?.ChangeFrom(this, true);
                try
                {
                    _atsOptimumParameterManagerPort?.EnableConsistency();

                    bool uploadOrRefreshSuccess = false;

                    if (_uploadSucceed)
                    {
                        // The signature is checked only after a successful upload; a failed check
                        // also blocks the counter reset below.
                        uploadOrRefreshSuccess = ValidateDriveSignatureAfterUpload();

                        // _isRefreshExecuted is false when there was nothing to refresh or the
                        // user cancelled, so counters are reset only after a real refresh.
                        if (_isRefreshExecuted && DeviceBrickInstance != null && uploadOrRefreshSuccess)
                            DeviceBrickInstance.UpdateDeviceConfigCounters(DeviceConfigStateCounterUtility.StateOperation.Reset);
                    }

                    UpdateCurrentOperationLabel(Properties.Resources.CheckingDriveStatus);
                    // Needed to display the updated DTM Status attribute on the device module panel 
                    // Reset label value after firmware refresh...
                    UpdateCurrentOperationLabel(string.Empty);
                }
                finally
                {
                    ucInProgressAttribute?.ChangeFrom(this, false);
                }

                EndExecuteSecurityService("UploadSecurityServices");
            }
            catch (Exception)
            {
            }
            finally
            {
                base.EndExecute();
            }
        }
        #endregion

        #region private methods

        /// <summary>
        /// Each Ethernet service answers ValidateUploadRefresh with [continue refresh, user
        /// cancelled], and a well-formed answer from the option card overwrites the embedded
        /// card's. For example, embedded {true, false} followed by option card {false, false}
        /// leaves continue false, so ValidateSignature takes the warning path.
        /// </summary>
        private bool LoadFromDevice()
        {
            _uploadSucceed = false;
            ProgressValue = 1;
            bool userCancelled = false, postRefreshContinue = false;

            // Check if there is content on embedded ethernet card
            var result = ExecuteEtherNetService(EmbeddedEthernetService, "ValidateUploadRefresh");
            // A null, short or non-bool answer leaves both flags false, which ValidateSignature
            // treats as nothing to refresh.
            if (result?.Length >= 2)
            {
                if (result[0] is bool isPostRefreshContinue)
                {
                    if (result[1] is bool isUserCancelled)
                    {
                        userCancelled = isUserCancelled;
                        postRefreshContinue = isPostRefreshContinue;
                    }
                }
            }

            // Check if there is content on option card
            if (!userCancelled)
            {
                // The option card is not asked if the user already cancelled on the embedded card.
                result =
                    ExecuteEtherNetService(TransmissionCard, "ValidateUploadRefresh");
                if (result?.Length >= 2)
                {
                    if (result[0] is bool isPostRefreshContinue)
                    {
                        if (result[1] is bool isUserCancelled)
                        {
                            userCancelled = isUserCancelled;
                            postRefreshContinue = isPostRefreshContinue;
                        }
                    }
                }
            }

            _uploadSucceed = ValidateSignature(userCancelled, postRefreshContinue);
            return _uploadSucceed;
        }

        /// <summary>
        /// Chooses among three outcomes. Neither cancelled nor continuing shows a warning and
        /// reports success with no refresh. Cancelled reports failure with no refresh. Otherwise
        /// the package is uploaded and decoded, and success depends on that work.
        /// </summary>
        private bool ValidateSignature(bool userCancelled, bool continueWithRefresh)
        {
            // Upload succeed at false stage, to avoind last enabled service execution
            _uploadSucceed = false;

            // Success here means nothing needed transferring; setting _isRefreshExecuted to false
            // makes EndExecute skip the counter reset.
            if (!userCancelled && !continueWithRefresh)
            {
                ShowWarningMessage();
                _isRefreshExecuted = false;
                _uploadSucceed = true;
            }
            else if (userCancelled)
            {
                // Cancellation takes precedence over continue: {cancelled true, continue true}
                // lands here.
                _isRefreshExecuted = false;
                _uploadSucceed = false;
            }
            else
            {
                var fileAreaFailed = string.Empty;

                try
                {
                    fileAreaFailed = UploadOperation(fileAreaFailed);
                    // The area is passed by ref so that the key being decoded when an exception
                    // escapes reaches the error message.
                    InvokingFileEncoders(ref fileAreaFailed);
                }
                catch (Exception exception)
                {
                    _uploadSucceed = false;
                    // The message combines the extracted file keys, the failed area and the stack
                    // trace, and is shown in the Error2001 dialog.
                    var commentNew = GetMoreInformationMessage(exception.StackTrace, fileAreaFailed);
                    (DeviceBrickInstance as DeviceBrick)?.functionManager?.DisplayComplexDialogBoxNoBorder("ErrorMessageDialog",
                        "Error2001", " ",
                        commentNew);
                }
            }

            // In the upload branch this is true only when UploadOperation found a non-empty
            // package and decoding did not throw.
            return _uploadSucceed;
        }

        /// <summary>
        /// Entries are classified by their key path. For example, Custom/DriveConf/Motor.cfg gives
        /// section Custom/DriveConf and file name Motor, while Modules/a/b/BAS/c/Config.eth goes to
        /// the embedded Ethernet service. The security service and final progress still run when
        /// the dictionary is null.
        /// </summary>
        private void InvokingFileEncoders(ref string fileFailedArea)
        {
            if (DictionaryOfFileNameAndData != null)
            {
                foreach (var fileInformation in DictionaryOfFileNameAndData)
                {
                    // Dictionary fileInformation
                    //    key   = interface name/Parameterfilename             eg: <CommEmbeddedCfg/ParameterFileName>,
                    //    value = content of the file as byte[] array.   eg: <CConEtherNetApp::DeviceCfg_t>

                    string parameterFileName = null;
                    string sectionName = null;

                    var mySplit = fileInformation.Key;
                    // Set to the current key before decoding and cleared at the end of the
                    // iteration, so after an exception it names the entry that failed.
                    fileFailedArea = mySplit;


                    if (mySplit.Equals("PrdConfigPackCompat.cfg"))
                    {
                        sectionName = "PrdConfigPackCompat";
                        parameterFileName = "PrdConfigPackCompat";
                    }
                    else
                    {
                        String[] stringSplit = mySplit.Split('/');
                        // Custom and OEM entries need Conf in the second segment and at least
                        // three segments; otherwise no file name is set and the entry is skipped.
                        if ((stringSplit[0].Equals("Custom") ||
                             stringSplit[0].Equals("OEM")))
                        {
                            if (stringSplit[1].Contains("Conf") &&
                                stringSplit.Length >= 3)
                            {
                                sectionName = stringSplit[0] + "/" + stringSplit[1];
                                parameterFileName = stringSplit[2].Split('.')[0];
                            }
                        }
                        else if (stringSplit[0].Equals("Modules"))
                        {
                            // Segment 3 selects the card (BAS for embedded, ADV for option) and
                            // segment 5 must be Config.eth. These entries set no file name, so
                            // they are not written to the parameter model.
                            if (stringSplit.Length >= 6 && stringSplit[3].Equals("BAS") &&
                                stringSplit[5].Equals("Config.eth"))
                            {
                                ExecuteEtherNetService(EmbeddedEthernetService, "UploadRefreshEthernet",
                                    "CommEmbeddedCfg", fileInformation.Value);
                            }

                            if (stringSplit.Length >= 6 && stringSplit[3].Equals("ADV") &&
                                stringSplit[5].Equals("Config.eth"))
                            {
                                ExecuteEtherNetService(TransmissionCard, "UploadRefreshEthernet",
                                    "CommOptionCfg", fileInformation.Value);
                            }
                        }
                    }

                    // Only file names found in the version dictionary are written, together with
                    // their version, the section and the CurrentUcAttribute string.
                    if (parameterFileName != null && DictionaryOfFileNamesAndTheirVersion.ContainsKey(parameterFileName))
                        DeviceParameterModel.SetFileContent(parameterFileName,
                            DictionaryOfFileNamesAndTheirVersion[parameterFileName], fileInformation.Value,
                            sectionName, CurrentUcAttribute.AsString());

                    fileFailedArea = string.Empty;
                }
            }

            // To notify the ETH files extracted in the above step to the security service...
            ExecuteSecurityService("UploadSecurityServices");

            NotifyProgress(Properties.Resources.UploadingConfigData, _dictionaryOfFileNamesAndTheirVersionCount,
                _dictionaryOfFileNamesAndTheirVersionCount);
        }

        /// <summary>
        /// Shows the nothing-changed warning only when IsPS3FDT is true: as a dialog when the FDT
        /// identification contains Unity, otherwise as a kernel warning notification.
        /// </summary>
        private void ShowWarningMessage()
        {
            // To check for RA readdressing tool
            if (SystemDeviceBrick.IsPS3FDT())
            {
                if (GetFdtIdentification() != null && GetFdtIdentification().AsString().Contains("Unity"))
                {
                    // Nothing Changed. No need to save
                    var config = new MsgConf(MsgIco.Warning, MsgStyle.NoButton, MsgBt.OK,
                        Resources.Message_Title_Upload_Status);
                    var lst = new List<string> { Resources.Message_Refresh_Warn_EqualData };

                    SystemDeviceBrick?.FunctionManager?.DisplayMessageDialogBox(config, lst);
                }
                else
                {
                    kernel?.ServicesManager?.NotifyError(ArchitectureLayer.Services.ErrorLevel.WARNING, Resources.Message_Refresh_Warn_EqualData);
                }
            }
        }

        /// <summary>
        /// Counts the version dictionary for progress, stamps the operation time and then reads the
        /// package. A null or empty package leaves _uploadSucceed false and returns the area
        /// unchanged; otherwise failedArea names each step before it runs.
        /// </summary>
        private string UploadOperation(string failedArea)
        {
            _dictionaryOfFileNamesAndTheirVersionCount = Convert.ToUInt32(DictionaryOfFileNamesAndTheirVersion.Count);

            UpdateOperateTimeStampAttribute();

            var byteArray = UploadConfPackageFile(DriveConfPckPath);
            if (byteArray != null && byteArray.Length != 0)
            {
                failedArea = "ConfPackage.cfg";
                //If there is content on device, load the file.
                UnZipTheConfPackageFile(byteArray);

                failedArea = "DecodeThePckAndCompatibilityFiles";
                // decode "Prdconfigpackcompat.cfg"
                DecodeThePckAndCompatibilityFiles();
                failedArea = string.Empty;

                _uploadSucceed = true;
            }

            return failedArea;
        }

        /// <summary>
        /// Builds the error text from a header chosen by FailedReadingFilePath, one line per
        /// extracted file key, the failed area when the dictionary exists and the area is not
        /// empty, and then the stack trace.
        /// </summary>
        private string GetMoreInformationMessage(string stackTrace, string failedArea)
        {
            var errorMessage = FailedReadingFilePath
                ? Properties.Resources.ErrorReadingFilePath
                : Properties.Resources.ErrorReadingFile;

            if (DictionaryOfFileNameAndData != null)
            {
                foreach (var fileInformation in DictionaryOfFileNameAndData)
                {
                    errorMessage = errorMessage + fileInformation.Key + "\n";
                }

                if (failedArea != null && !failedArea.Equals(string.Empty))
                {
                    errorMessage = errorMessage + "\n" + Properties.Resources.Failed_Area + failedArea + "\n";
                }
            }

            errorMessage = errorMessage + "\n" + Properties.Resources.Stack_Trace + "\n" + stackTrace;

            return errorMessage;
        }

        private byte[] UploadConfPackageFile(string confPackageFilePath)
        {
            var fileInformation = new FileTransferArgs { FileOpenMode = "r", FilePath = confPackageFilePath, OperationAborted = false };
            var thread = new Thread(NotifyUploadProgressStatus);
            thread.Start(fileInformation);
            return UploadConfPackageFile(fileInformation);
        }


        /// <summary>
        /// Loops without delay until the base reports UploadFileExecutionCompleted. It scales the
        /// file count by bytes transferred over the fixed divisor 2759 to get the current progress
        /// value.
        /// </summary>
        private void NotifyUploadProgressStatus(object args)
        {
            if (args is FileTransferArgs fileInformation)
            {
                while (!UploadFileExecutionCompleted)
                {
                    var currentCount = _dictionaryOfFileNamesAndTheirVersionCount *
                                       fileInformation.NumberOfByteTransferred / 2759;
                    NotifyProgress(Properties.Resources.UploadingConfigData,
                        _dictionaryOfFileNamesAndTheirVersionCount, currentCount);
                }
            }
        }

        /// <summary>
        /// When the parameter model element is missing, the port is built with a null brick, and
        /// the compatibility handler is given this same port.
        /// </summary>
        private void Initialize()
        {
            var systemDeviceBrick = SystemDeviceBrick;
            var parametersManagerBrick = systemDeviceBrick.Kernel.ElementsProvider.ContainsElement(systemDeviceBrick.Kernel.DomainId + ParameterModelId)
                ? systemDeviceBrick.Kernel.ElementsProvider.GetElement<ParametersManagerBrick>(systemDeviceBrick.Kernel.DomainId + ParameterModelId)
                : null;

            _atsOptimumParameterManagerPort
                = new AtlasParametersManagerPort(parametersManagerBrick, parametersManagerBrick);
            _uploadCompatibilityHandlerObject = new UploadCompatibilityHandler(systemDeviceBrick, _atsOptimumParameterManagerPort);
        }


        #endregion
    }
}
