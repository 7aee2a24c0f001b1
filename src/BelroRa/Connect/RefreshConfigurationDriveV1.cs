/*
 * Reads a drive's stored configuration back into the project's "DeviceParameters" model as a
 * synchronous device service. BeforeExecute resolves status-bar and state attributes on the root
 * device, loads the model's supported-file table, takes a snapshot of CNFS and disables model
 * consistency. DoExecute reads the protection state and, when needed, wraps RefreshConfiguration
 * in the device's ProtectionUnlock and ProtectionRelock services. RefreshConfiguration uploads
 * ConfPackage.cfg, unzips it, splits Conf.pck into named files, maps each path to an encoder id
 * and writes it with SetFileContent. EndExecute re-enables consistency and runs the post-upload
 * steps; per-run fields carry results between the three calls, so they must run in that order.
 */
using System;
using System.Collections.Generic;
using System.Collections;
using System.Globalization;
using System.IO;
using System.Net;
using System.Text;
using System.Threading;
using ArchitectureLayer.Services;
using CommonDtmShared;
using CommonDtmShared.CommonEnums;
using CommonDtmShared.Ethernet;
using CommonDtmShared.Protection;
using RENLAVO.FM.Architecture;
using BelroRa.Common;
using BriraTix;
using BriraTix.Identification;
using Ionic.Zip;
using KernelInterfaces;
using ParametersManager.Services;
using RENLAVO.FM;
using RENLAVO.ProtMgr.Architecture;
using RENLAVO.SysDev.Architecture;
using FMP.FileTransfert;
using FortisParametersManager;
using ParametersManager.Architecture;
using ParametersManager.Valorizations.Attributes;
using ParametersManager.Valorizations.Configurations;
using ParametersManager.Valorizations.Model;
using ParametersManager.Valorizations.Parameters;
using CommonParameterTemplates;
using CommonDtmShared.DeviceConfigurationCountersImpl;
using System.Xml.Serialization;
using KernelInterfaces.Techno;
using BriraTix.ServiceHelper;

namespace BelroRa.Connect
{
    internal class RefreshConfigurationDriveV1 : SynchronousService
    {
        /// <summary>
        /// Set from the first DoExecute argument when it is a string, otherwise empty.
        /// "OnlineCompare" skips validation and safety handling in RefreshConfiguration and selects
        /// the compare branch of EndExecute. An empty value enables the success dialog. The value
        /// is also passed as the last argument of every SetFileContent call.
        /// </summary>
        private string currentUC = String.Empty;
        /// <summary>
        /// Reset to true at the start of each DoExecute. RefreshConfiguration clears it when the
        /// upload is skipped or cancelled, and EndExecute then skips all post-upload work even if
        /// refreshSuccessed is true.
        /// </summary>
        private bool IsRefreshExecuted = true;
        /// <summary>
        /// Reset to true per run and cleared when the user declines the safety overwrite dialog.
        /// While false, the SFTY files in the package are not mapped to encoder ids, so the model's
        /// safety tables are not overwritten.
        /// </summary>
        private bool continueWithSafetyTransfer = true;
        /// <summary>
        /// Read at the start of DoExecute. When its boolean is true and the drive is in clear mode,
        /// the unlock service is still invoked before the refresh.
        /// </summary>
        private string continueInLockmodePath = "MDL#Environment|CFG#ProtectionStates|PRM#ContinueInLockMode|ATB#value";
        private const string serviceId = "RefreshConfigurationDevice";
        /// <summary>
        /// The status-bar and timestamp attributes are resolved in BeforeExecute from the root
        /// device's extra-data model. They stay null when that model is missing.
        /// </summary>
        private BooleanAttribute progressBarRollingModeAttr;
        private Int16Attribute progressBarValueAttribute;
        private StringAttribute currentOperationLabelAttribute;
        private readonly IProtocolsManagerPort protocolsManager;
        /// <summary>
        /// Maps encoder ids to their file version. It is filled in BeforeExecute only while it is
        /// null, so it is loaded once per service instance. BeforeExecute returns false while it is
        /// null, and RefreshConfiguration writes a file to the model only when the file's id is a
        /// key here.
        /// </summary>
        private Dictionary<string, string> dictionaryOfFileNamesAndTheirVersion;
        private readonly FortisParametersManagerPort _fortisParametersManagerPort;
        private readonly IDeviceBrick deviceBrick;
        /// <summary>
        /// Fetched together with the supported-file table on the first BeforeExecute that finds a
        /// parameter model. Later runs reuse the same model object.
        /// </summary>
        private IModel deviceParameterModel;
        private const string progressbarvaluePath = "MDL#Environment|CFG#DTMStatusBar|PRM#ProgressAction_Area|ATB#progressBar.Value";
        private const string progressBarRollingModeAttrPath = "MDL#Environment|CFG#DTMStatusBar|PRM#ProgressAction_Area|ATB#progressBar.UseRollingMode";
        private const string currentoperationLabel = "MDL#Environment|CFG#DTMStatusBar|PRM#CurrentOperation_Area|ATB#label.Text";
        private const string operateTimeStamp = "MDL#Environment|CFG#States|CFG#ApplicativeStates|PRM#OperateSettingPanelTimeStamp|ATB#value";
        private StringAttribute operateTimeStampAttribute;
        /// <summary>
        /// Created on the first DoExecute and refilled on every run by ReadConfigurationInfo. Its
        /// Ulr and Psst values choose between the locked, clear-with-continue and direct refresh
        /// paths.
        /// </summary>
        private ProtectionOptions transferRights;
        private ProtectionManager protectionManager;
        private readonly DeviceNameDataHandler _deviceNameDataHandler;
        /// <summary>
        /// Built by DecodeThePckAndCompatibilityFiles. It holds every Conf.pck entry under its own
        /// path, with leading '/' and NUL characters removed, plus every other uploaded file under
        /// its zip file name. The mapping loop in RefreshConfiguration walks it.
        /// </summary>
        private Dictionary<string, byte[]> dictionaryOfFileNameAndData;
        /// <summary>
        /// Built by UnZipTheConfPackageFile. Entries are keyed by the part of the zip path after
        /// the last '/', so two entries with the same final name keep the first one.
        /// </summary>
        private Dictionary<string, byte[]> dictionaryOfUploadedFilesAndData;
        private List<string> listOfCommonFiles;
        /// <summary>
        /// Group name passed to ReadParamsUtility.PostUpload in EndExecute after a normal refresh.
        /// </summary>
        private const string PARAMETER_VALUES_TO_UPDATE_FROM_DRIVE_GROUP = "ParameterValuesToUpdateFromDrive";
        private const string dtmSynchronizedPath = "MDL#Environment|CFG#States|CFG#ApplicativeStates|PRM#DtmSynchronized|ATB#value";
        private readonly IDeviceBrick systemDeviceBrick;
        private const string DOWNGRADEDCOMPATH = "MDL#Environment|CFG#States|CFG#AdditionnalStates|CFG#CommunicationMode|PRM#DowngradedCom|ATB#value";
        private const string DOWNGRADEDMODEPATH = "MDL#Environment|CFG#States|CFG#AdditionnalStates|CFG#CommunicationMode|PRM#DowngradedMode|ATB#value";
        private const string VGPPath = "MDL#Topology|CFG#System_Current|CFG#Drive_Current|PRM#Drive_Identification|ATB#Drive_VGP";

        /// <summary>
        /// Project Ethernet data is captured before the upload in CheckIPRelatedInfoBeforeUpload.
        /// The embedded and option device data are read after the upload, and
        /// CheckIPRelatedInfoAfterUpload compares the two.
        /// </summary>
        private EthernetInfo projectEthernetInfo;
        private EthernetInfo deviceEthernetInfo;
        private EthernetInfo deviceOptionEthernetInfo;
        private IAttribute dtmSynchonized;
        /// <summary>
        /// Hex text of the uploaded Config.sig bytes as produced by BitConverter.ToString; for
        /// example, bytes 0x0A,0xFF give "0A-FF". Both are cleared in BeforeExecute, so a package
        /// without a matching signature file leaves them empty. EndExecute stores them in
        /// configStateParam when the drive signature did not change.
        /// </summary>
        private string ethernetSignature;
        private string optEthernetSignature;
        /// <summary>
        /// Fetched once from the "DeviceConfigStateManagement" configuration. It receives the
        /// Ethernet signatures in EndExecute and is reset to defaults when project and device IP
        /// data differ.
        /// </summary>
        private DeviceConfigStateParameters configStateParam;
        private const string _DRIVE_SUPR_CMPT_MODE = "DRIVE_SUP";
        private const string _DRIVE_LESS_CMPT_MODE = "DRIVE_LESS";
        /// <summary>
        /// driveSignatureBefore is taken at the start of DoExecute and driveSignatureAfter in
        /// EndExecute. Equal values allow the configuration counters and signatures to be updated.
        /// </summary>
        private string driveSignatureAfter;
        private string driveSignatureBefore;
        /// <summary>
        /// Result of the last RefreshConfiguration call. It stays false when unlocking fails or is
        /// cancelled, and it is returned by DoExecute and read by EndExecute.
        /// </summary>
        private bool refreshSuccessed;
        private FunctionsManagerBrick functionManager;
        private const string FUNCTION_BRICK_PATH = "#FunctionModule#FunctionModule.DD.UserFunctions";
        private IAttribute fdtIdentification;

        private const string FdtToolIdentificationPath =
      "MDL#Environment|CFG#States|CFG#ApplicativeStates|PRM#FdtToolIdentification|ATB#Name";

        /// <summary>
        /// The CNFS "Value" attribute is captured on the first model load. Its text is read again
        /// at every BeforeExecute into cnfsValueBeforeExecuteText, so EndExecute compares a value
        /// taken before this run's writes with the value after them.
        /// </summary>
        private IAttribute cnfsValueBeforeExecute;
        private string cnfsValueBeforeExecuteText;

        private readonly CommunicationHelper _communicationHelper;

        //Firmware version of the drive
        private const string FirmwareVersionPath =
            "MDL#Topology|CFG#System_Current|CFG#Drive_Current|PRM#Drive_Identification|ATB#Drive_Firmware Version";
        /// <summary>
        /// Compared with the third segment of "Security/..." package paths to recognise the two
        /// Profinet security policy files.
        /// </summary>
        private const string O1CTValueforProfinetV1 =
        "PNT";
        private const string O1CTValueforProfinetV2 =
        "PNT2";
        /// <summary>
        /// Set in BeforeExecute to true when the RAM parameter O1CT has the value "ADV" and to
        /// false for any other value. It selects option rather than embedded Ethernet data, enables
        /// the option IP update and the DpAC post-upload, and makes ValidateRefresh check the
        /// option Ethernet file.
        /// </summary>
        private bool communicationCardExists;
        private bool isSafetyModulePresent;
        /// <summary>
        /// Set by the safety branch of RefreshConfiguration and packed by
        /// SetSafetyScreenNavigationAttribute into a single integer for the safety screen.
        /// </summary>
        private bool _driveHasSafety;
        private bool _dtmHasSafety;
        private bool _overwriteSafety;
        private IAttribute continueLockedMode;
        private const string SafetyDisplayUpdateServiceLauncher = "SafetyDisplayUpdateServiceLauncher";
        private const string SafetyScreenNavigationAttributePath = "MDL#Environment|CFG#States|CFG#ApplicativeStates|PRM#SafetyScreenNavigationUC|ATB#value";
        private const string O3CTParamterPath = "MDL#Topology|CFG#System_Current|CFG#Drive_Current|PRM#Drive_Identification|ATB#Drive_O3CT";
        /// <summary>
        /// Its numeric value is passed to the ProtectionUnlock service; the locked-mode branch uses
        /// Upload, and the clear-mode branch passes the literal 5 instead.
        /// </summary>
        private enum CurrentAction
        {
            Upload = 1,
            Download = 2,
            Connect = 3,
            UnKnown = 4,
        }

        //DpAC
        private const string DpacSupportedParameters =  "DpacSupportedParameters";
        /// <summary>
        /// systemDeviceBrick is the topmost ancestor found by GetRootDevice.
        /// _fortisParametersManagerPort is null when the owner's parameters manager has another
        /// type, and BeforeExecute then loads no model and returns false.
        /// </summary>
        public RefreshConfigurationDriveV1(IDeviceBrick serviceOwner) : base(serviceId, serviceOwner)
        {
            deviceBrick = serviceOwner;
            systemDeviceBrick = GetRootDevice(serviceOwner);
            _fortisParametersManagerPort = deviceBrick.ParametersManager as FortisParametersManagerPort;
            protocolsManager = serviceOwner.ProtocolsManager;
            _deviceNameDataHandler = new DeviceNameDataHandler(systemDeviceBrick as SystemDeviceBrick);
            protectionManager = new ProtectionManager(deviceBrick as DeviceBrick);
            _communicationHelper = new CommunicationHelper(deviceBrick);
        }

        /// <summary>
        /// Returns the DowngradedCom boolean from the root device's extra-data model, or false when
        /// the root device or the attribute is missing. GetAdvEthernetFilesInfo and the Ethernet id
        /// selection in RefreshConfiguration read it.
        /// </summary>
        private bool DowngradedCom()
        {
            bool result = false;
            if (systemDeviceBrick != null)
            {
                var downgradedCom =
                    systemDeviceBrick.ExtraDataParametersManager.GetElement(DOWNGRADEDCOMPATH) as
                        IAttribute;
                if (downgradedCom != null)
                {
                    result = downgradedCom.AsBoolean();
                }
            }

            return result;
        }
        /// <summary>
        /// Returns the DowngradedMode text from the root device's extra-data model, or an empty
        /// string when the root device or the attribute is missing.
        /// </summary>
        private string DowngradedMode()
        {
            string result = string.Empty;
            if (systemDeviceBrick != null)
            {
                var downgradedmode =
                    systemDeviceBrick.ExtraDataParametersManager.GetElement(DOWNGRADEDMODEPATH) as
                        IAttribute;
                if (downgradedmode != null)
                {
                    result = downgradedmode.AsString();
                }
            }

            return result;
        }
        /// <summary>
        /// Prepares shared state for DoExecute and EndExecute. Attributes are resolved first, then
        /// the model, the CNFS snapshot and communicationCardExists. These must come before
        /// CheckIPRelatedInfoBeforeUpload, which reads the RAM configuration and chooses embedded
        /// or option data from communicationCardExists.
        /// </summary>
        public override bool BeforeExecute()
        {
            if (systemDeviceBrick != null && systemDeviceBrick.ExtraDataParametersManager != null)
            {
                // The FunctionsManagerBrick is looked up by the kernel domain id followed by
                // FUNCTION_BRICK_PATH. RefreshConfiguration uses it for message dialogs and the
                // safety overwrite dialog.
                functionManager = kernel.ElementsProvider.GetElement<FunctionsManagerBrick>(kernel.DomainId +
                                                                                            FUNCTION_BRICK_PATH);
                fdtIdentification =
                 systemDeviceBrick.ExtraDataParametersManager.GetAttribute(
                     FdtToolIdentificationPath);

                progressBarValueAttribute =
                    systemDeviceBrick.ExtraDataParametersManager.GetElement(progressbarvaluePath) as Int16Attribute;
                currentOperationLabelAttribute =
                    systemDeviceBrick.ExtraDataParametersManager.GetElement(currentoperationLabel) as StringAttribute;
                currentOperationLabelAttribute =
                    systemDeviceBrick.ExtraDataParametersManager.GetAttribute(currentoperationLabel) as
                        StringAttribute;
                progressBarRollingModeAttr =
                    systemDeviceBrick.ExtraDataParametersManager.GetAttribute(progressBarRollingModeAttrPath) as
                        BooleanAttribute;

                    operateTimeStampAttribute =
                        systemDeviceBrick.ExtraDataParametersManager.GetAttribute(operateTimeStamp) as StringAttribute;

              dtmSynchonized =
                    systemDeviceBrick.ExtraDataParametersManager.GetElement(dtmSynchronizedPath)
                        as IAttribute;
            }

            if (_fortisParametersManagerPort != null)
            {
                // Model loading runs only while the table is null. Later runs keep the model, the
                // CNFS attribute and communicationCardExists from the first successful load.
                if (dictionaryOfFileNamesAndTheirVersion == null)
                {
                    deviceParameterModel = _fortisParametersManagerPort.GetModel("DeviceParameters");
                    if (deviceParameterModel != null)
                    {
                        // This table decides which uploaded files can be written and with which
                        // version. An empty table lets BeforeExecute succeed, but then no file is
                        // written.
                        dictionaryOfFileNamesAndTheirVersion = deviceParameterModel.GetSupportedFileDetails();


                        IConfiguration ramConfiguration = deviceParameterModel.GetConfiguration("RAM");
                        if (ramConfiguration != null)
                        {
                            // The attribute object is kept, not its value; its text is taken at
                            // the snapshot below.
                            IParameter cnfsPrm = ramConfiguration.GetParameter("CNFS");
                            if (cnfsPrm != null)
                            {
                                //Get the value of the CNFS parameter before refresh
                                cnfsValueBeforeExecute = cnfsPrm.GetAttribute("Value");
                            }

                            IParameter o1ctPrm = ramConfiguration.GetParameter("O1CT");
                            if (o1ctPrm != null)
                            {
                                var o1ctValue = o1ctPrm.GetAttribute("Value");

                                if (o1ctValue != null)
                                {
                                    // Only the exact value "ADV" marks the communication card as
                                    // present. A missing O1CT parameter or attribute leaves the
                                    // flag unchanged.
                                    if (o1ctValue.AsString() == "ADV")
                                    {
                                        communicationCardExists = true;
                                    }
                                    else
                                        communicationCardExists = false;

                                }
                            }
                        }
                    }
                }

                // The snapshot is taken on every run, even when the model was loaded earlier, and
                // is null when there is no CNFS attribute.
                cnfsValueBeforeExecuteText = cnfsValueBeforeExecute != null ? cnfsValueBeforeExecute.AsString() : null;

                // Model consistency stays disabled while RefreshConfiguration writes many files,
                // and EndExecute enables it again. Calling EndExecute without this call still
                // invokes EnableConsistency.
                _fortisParametersManagerPort.DisableConsistency();
            }
            if (currentOperationLabelAttribute != null)
            {
                currentOperationLabelAttribute.ChangeFromString(this,
                    BelroRa.Properties.Resources.UploadingParameters);
            }
            // Must follow the model loading above, because it reads the RAM configuration from
            // deviceParameterModel when the control-interface flag is set.
            CheckIPRelatedInfoBeforeUpload();
            listOfCommonFiles = new List<string>();
            listOfCommonFiles.Add("CfgCommonNotFactVar.cfg");
            listOfCommonFiles.Add("CfgCommonPrm.cfg");
            listOfCommonFiles.Add("CfgParametersProtectionVar.cfg");
            listOfCommonFiles.Add("CfgHmiConfigurationsNameVar.cfg");
            listOfCommonFiles.Add("CfgBaseNotFactVar.cfg");

            // Cleared per run, so signatures from an earlier package do not reach EndExecute when
            // the new package lacks Config.sig files.
            ethernetSignature = string.Empty;
            optEthernetSignature = string.Empty;
            // Looked up only once per instance, and only after the model exists.
            if (configStateParam == null && deviceParameterModel != null)
            {
                configStateParam =
             deviceParameterModel.GetConfiguration("DeviceConfigStateManagement").GetParameter("DeviceConfigStatePrm")
                 as DeviceConfigStateParameters;

            }
            // The && short-circuits, so base.BeforeExecute is not called when the supported-file
            // table could not be loaded.
            return dictionaryOfFileNamesAndTheirVersion != null && base.BeforeExecute();
        }

        /// <summary>
        /// Follows ParentDevice links up to a device with no parent, or one that is its own parent;
        /// for example, a sub-device under a drive under a system device returns the system device.
        /// A device with no parent returns itself.
        /// </summary>
        protected IDeviceBrick GetRootDevice(IDeviceBrick rootDeviceBrick)
        {
            IDeviceBrick rootDevice = rootDeviceBrick;
            while (rootDevice.ParentDevice != null && rootDevice.ParentDevice != rootDevice)
                rootDevice = rootDevice.ParentDevice;
            return rootDevice;
        }

        /// <summary>
        /// Returns a one-element array holding refreshSuccessed. Unlock failure, cancel or a short
        /// service reply leave it false, and EndExecute relies on the same field.
        /// </summary>
        protected override object[] DoExecute(params object[] arguments)
        {
            // Read on every run, so a change to the continue-in-lock-mode setting takes effect at
            // the next refresh.
            continueLockedMode = systemDeviceBrick.ExtraDataParametersManager.GetElement(continueInLockmodePath) as IAttribute;

            // Per-run state is reset here, because the service instance and its fields are reused
            // between executions.
            refreshSuccessed = false;
            // Signature taken before any change; EndExecute compares it with the signature read
            // after the refresh.
            driveSignatureBefore = DeviceConfigStateCounterUtility.GetSignatureFromDrive(deviceBrick);
            IsRefreshExecuted = true;
            continueWithSafetyTransfer = true;
            // Any non-string or missing first argument makes currentUC empty, which is the plain
            // refresh case.
            if (arguments != null && arguments.Length > 0 && arguments[0] is string)
            {
                currentUC = arguments[0] as string;
            }
            else
            {
                currentUC = string.Empty;
            }
            object[] refreshReturn = { true };
            CurrentAction currentActionUnlock = CurrentAction.Upload;
            if (progressBarRollingModeAttr != null)
            {
                // Rolling mode is switched on for the whole operation; EndExecute switches it off
                // again.
                progressBarRollingModeAttr.ChangeFrom(this, true);
            }
            if (transferRights == null)
            {
                transferRights = new ProtectionOptions();
            }
            // Fills transferRights from the drive. The two values below pick the branch: a locked
            // drive with Ulr equal to 1 unlocks and relocks, a clear drive with the
            // continue-in-lock-mode flag unlocks without relock, and every other combination
            // refreshes directly.
            protectionManager.ReadConfigurationInfo(transferRights);
            var localOrRemote = transferRights.Ulr;
            var drive_protection_state = (ProtectionOptions.DriveState)transferRights.Psst;
            if (drive_protection_state == ProtectionOptions.DriveState.DRIVE_IN_LOCKED_MODE && localOrRemote == 1)
            {
                //PST S0/S1 => unlock
                refreshReturn = ProtectionUnlock(deviceBrick, (int)currentActionUnlock);
                // The unlock reply is read as [0] success flag, [2] cancel flag and [3] password,
                // so at least four elements are required. A null reply, when the service is not
                // registered, or a shorter reply reports ERROR_CANNOT_UNLOCK.
                if (refreshReturn != null && refreshReturn.Length > 3)
                {
                    var userPassword = refreshReturn[3] as string;
                    //User has cancel the lock, then we should'nt download and must exit
                    if (!((bool)refreshReturn[2]))
                    {
                        // The relock with the returned password runs after RefreshConfiguration
                        // whatever its result, so the drive is put back into locked mode.
                        if ((bool)refreshReturn[0])
                        {
                            //Unlock success => we really do operation

                            refreshSuccessed = RefreshConfiguration();
                            //relock again
                            ProtectionRelock(deviceBrick, userPassword);

                        }
                        else
                        {
                            // A failed unlock does not refresh, so refreshSuccessed stays false.
                            kernel.ServicesManager.NotifyError(ErrorLevel.Error,
                                                   BelroRa.Properties.Resources.ERROR_CANNOT_UNLOCK);
                            currentOperationLabelAttribute.ChangeFromString(this, BelroRa.Properties.Resources.ERROR_CANNOT_UNLOCK);
                        }
                    }
                }
                else
                {
                    kernel.ServicesManager.NotifyError(ErrorLevel.Error,
                                                   BelroRa.Properties.Resources.ERROR_CANNOT_UNLOCK);
                    currentOperationLabelAttribute.ChangeFromString(this, BelroRa.Properties.Resources.ERROR_CANNOT_UNLOCK);
                }
            }
            else if (drive_protection_state == ProtectionOptions.DriveState.DRIVE_IN_CLEAR_MODE && continueLockedMode != null && continueLockedMode.AsBoolean())
            {
                // Same reply layout as the locked branch, but with action 5 and without a relock
                // afterwards.
                refreshReturn = ProtectionUnlock(deviceBrick, 5);
                if (refreshReturn != null && refreshReturn.Length > 3)
                {
                    var userPassword = refreshReturn[3] as string;
                    //User has cancel the lock, then we should'nt download and must exit
                    if (!((bool)refreshReturn[2]))
                    {
                        if ((bool)refreshReturn[0])
                        {
                            //Unlock success => we really do operation

                            refreshSuccessed = RefreshConfiguration();
                        }
                        else
                        {
                            kernel.ServicesManager.NotifyError(ErrorLevel.Error,
                                                   BelroRa.Properties.Resources.ERROR_CANNOT_UNLOCK);
                            currentOperationLabelAttribute.ChangeFromString(this, BelroRa.Properties.Resources.ERROR_CANNOT_UNLOCK);
                        }
                    }
                }
                else
                {
                    kernel.ServicesManager.NotifyError(ErrorLevel.Error,
                                                       BelroRa.Properties.Resources.ERROR_CANNOT_UNLOCK);
                    currentOperationLabelAttribute.ChangeFromString(this, BelroRa.Properties.Resources.ERROR_CANNOT_UNLOCK);
                }
            }
            else
            {
                //PST S2 => Clear mode
                refreshSuccessed = RefreshConfiguration();
            }
            // A user cancel in the unlock dialog returns false here without any error message.
            object[] result = { refreshSuccessed };

            return result;
        }

        /// <summary>
        /// Uploads the display parameters of device as well
        /// as its subdevices if sdfty is part of device.
        /// </summary>
        private void UploadSafetyDisplayParameters()
        {
            // Each sub-device that registers the launcher service runs it synchronously, one after
            // another; a device without sub-devices does nothing.
            if (deviceBrick != null && deviceBrick.SubDevices != null
                && deviceBrick.SubDevices.Count > 0)
            {
                foreach (var subDevice in deviceBrick.SubDevices.Values)
                {
                    if (subDevice.SynchronousServiceExists(SafetyDisplayUpdateServiceLauncher))
                    {
                        subDevice.ExecuteSynchronousDeviceService(SafetyDisplayUpdateServiceLauncher);
                    }
                }
            }
        }

        /// <summary>
        /// Returns true after a non-empty package was decoded, and also when the refresh was
        /// skipped because ValidateRefresh reported no change to load. It returns false on cancel
        /// or when the upload produced no data. IsRefreshExecuted tells EndExecute which case
        /// occurred.
        /// </summary>
        private bool RefreshConfiguration()
        {
            bool isRefreshSuccess = false;

            // Online compare skips the validation, the safety question and the success dialog.
            bool isOnlineCompare = "OnlineCompare".Equals(currentUC);

            //The below call will upload display parameters of the sub devices
            UploadSafetyDisplayParameters();

            if (!isOnlineCompare)
            {
                bool userCancelled;
                // ValidateRefresh returns false without a cancel when the DTM is already
                // synchronized ("SYNC"), and true when the upload should go ahead. The false case
                // leads to the equal-data message below.
                bool isSameDataAlreadyLoaded = ValidateRefresh(out userCancelled);
                if (!userCancelled && !isSameDataAlreadyLoaded)
                {
                    SystemDeviceBrick systemDevice = systemDeviceBrick as SystemDeviceBrick;
                    // Dialogs are shown only when the system device is not a PS3 FDT. When the FDT
                    // tool name contains "Unity", the message is sent through NotifyError instead
                    // of a dialog box.
                    if (systemDevice != null && !systemDevice.IsPS3FDT()
                    )
                    {
                        if (!fdtIdentification.AsString().Contains("Unity"))
                        {
                            MsgConf msgconfig = new MsgConf(default(MsgIco),
                                                          MsgStyle.msgStyle_MsgBoxStyle_System, MsgBt.msgBt_MsgBoxBt_Ok,
                                                          BelroRa.Properties.Resources.
                                                              Message_Title_Refresh_Status);
                            List<string> msg = new List<string> { BelroRa.Properties.Resources.Message_Refresh_Warn_EqualData };
                            functionManager.DisplayMessageDialogBox(msgconfig, msg);
                        }
                        else
                        {
                            kernel.ServicesManager.NotifyError(ErrorLevel.Error, BelroRa.Properties.Resources.Message_Refresh_Warn_EqualData);
                        }
                    }
                    // Skipping returns true, but IsRefreshExecuted set to false makes EndExecute
                    // skip the post-upload updates.
                    IsRefreshExecuted = false;
                    return true;
                }
                else if (userCancelled)
                {
                    // A cancel returns false, which DoExecute stores in refreshSuccessed.
                    IsRefreshExecuted = false;
                    return false;
                }
            }
            // Called with total and current both 0, so NotifyProgress takes its percentage branch:
            // current >= total gives 100 for the bar value, while the label shows the refresh or
            // compare text.
            NotifyProgress(!"OnlineCompare".Equals(currentUC) ? BelroRa.Properties.Resources.REFRESHING_DATA : BelroRa.Properties.Resources.Message_Online_compare_in_progress, 0, 0);
            // Null when the protocol is in timeout or the drive reports a failure; in that case
            // nothing is decoded and isRefreshSuccess stays false.
            byte[] confPackageFileData = UploadConfPackageFile("User:/Drive/Conf/ConfPackage.cfg");
            var timeSer = DateTime.Now;

            if (operateTimeStampAttribute != null)
            {
                // The timestamp uses the current culture with a full month name and a 12-hour
                // clock with an AM/PM designator.
                operateTimeStampAttribute.ChangeFrom(this, timeSer.ToString("d MMMM yyyy hh:mm:ss tt"), true);
            }

            // Decoding replaces both file dictionaries, and isRefreshSuccess is set only here, so
            // an empty package reports failure.
            if (confPackageFileData != null && confPackageFileData.Length > 0)
            {
                UnZipTheConfPackageFile(confPackageFileData);
                DecodeThePckAndCompatibilityFiles();
                isRefreshSuccess = true;
            }

            if (dictionaryOfFileNamesAndTheirVersion != null && dictionaryOfFileNameAndData != null)
            {
                // The safety question is asked only for a drive recognised as having a safety
                // module, and never during online compare.
                if (CheckIfSafetyModuleIsPresent() && !isOnlineCompare)
                {
                    // The drive is considered to have safety settings when the package contains
                    // the SFTY configuration file.
                    _driveHasSafety = dictionaryOfFileNameAndData.ContainsKey("Modules/Conf/C/SFTY/SftyConfig.cfg");
                    if (dictionaryOfFileNamesAndTheirVersion.ContainsKey("CfgSafetyConfigurationVar"))
                    {
                        // The first byte of the model's current safety configuration file decides:
                        // 0 means the project has no safety settings, 1 or 2 means it has them and
                        // the user is asked, and any other value clears all three flags.
                        var fileContent = deviceParameterModel.GetFileContent("CfgSafetyConfigurationVar", "V1");
                        if (fileContent != null && fileContent.Length > 0)
                        {
                            var genericSafetyState = fileContent[0];
                            switch (genericSafetyState)
                            {
                                case 0:
                                    {
                                        _dtmHasSafety = false;
                                        break;
                                    }

                                case 1:
                                case 2:
                                    {
                                        _dtmHasSafety = true;
                                        var overWriteQuery = functionManager.DisplayComplexDialogBoxNoBorder(
                                            "SafetyLoadFromDeviceWarning");

                                        // Only a one-element dialog result is evaluated. OK sets
                                        // the overwrite flag; any other result clears it and stops
                                        // the SFTY files from being mapped below, so the model
                                        // keeps its own safety settings.
                                        if (overWriteQuery != null && overWriteQuery.Length == 1)
                                        {
                                            if (_driveHasSafety)
                                            {
                                                if (!overWriteQuery[0].Equals(ModalResult.OK))
                                                {
                                                    //cancel is choosed, means it should retain drive settings
                                                    _overwriteSafety = false;

                                                    continueWithSafetyTransfer = false;
                                                }
                                                else
                                                {
                                                    _overwriteSafety = true;
                                                }
                                            }
                                            else
                                            {
                                                _driveHasSafety = false;
                                                if (!overWriteQuery[0].Equals(ModalResult.OK))
                                                {
                                                    //cancel is choosed, means it should retain drive settings
                                                    _overwriteSafety = false;

                                                    continueWithSafetyTransfer = false;
                                                }
                                                else
                                                {
                                                    _overwriteSafety = true;
                                                }

                                            }
                                        }
                                        break;
                                    }

                                default:
                                    {
                                        _driveHasSafety = false;
                                        _dtmHasSafety = false;
                                        _overwriteSafety = false;
                                        break;
                                    }
                            }

                        }

                    }
                    // Published even when the safety configuration file is not a supported entry,
                    // using whatever the three flags hold at that point.
                    SetSafetyScreenNavigationAttribute(_driveHasSafety, _dtmHasSafety, _overwriteSafety);
                }
                
                // Each decoded file gets an encoder id (idFromPck) and a record key from its path.
                // Files that match no rule keep a null id and are ignored.
                foreach (var fileNamesAndTheirData in dictionaryOfFileNameAndData)
                {
                    string idFromPck = null;
                    string recordKey = null;
                    string tableName = fileNamesAndTheirData.Key;

                    // Two files from the package root have fixed ids, and the record key equals
                    // the id.
                    if (tableName.Equals("PrdConfigPackCompat.cfg"))
                    {
                        recordKey = "PrdConfigPackCompat";
                        idFromPck = "PrdConfigPackCompat";
                    }
                    else if (tableName.Equals("ConfPreset.ini"))
                    {
                        recordKey = "PresetDataFileEncoder";
                        idFromPck = "PresetDataFileEncoder";
                    }
                    else
                    {
                        // For Custom or OEM files, a three-segment path whose second segment
                        // contains "Conf" gives a record key made of the first two segments and an
                        // id made of the file name up to its first dot; for example,
                        // "OEM/Conf/Preset.cfg" gives "OEM/Conf" and "Preset".
                        string[] fileNameSplitBySlash = tableName.Split('/');
                        if (fileNameSplitBySlash[0].Equals("Custom") || fileNameSplitBySlash[0].Equals("OEM"))
                        {
                            if (fileNameSplitBySlash[1].Contains("Conf") && fileNameSplitBySlash.Length == 3)
                            {
                                recordKey = fileNameSplitBySlash[0] + "/" + fileNameSplitBySlash[1];
                                idFromPck = fileNameSplitBySlash[2].Split('.')[0];
                            }
                        }
                        else if (fileNameSplitBySlash[0].Equals("Modules"))
                        {
                            // Module paths are recognised by segment position: [2] selects
                            // embedded ("1") or option ("A"), [3] must be "ADV", and [5] is the
                            // file name. For example, "Modules/Conf/1/ADV/X/Config.eth" maps to
                            // EthernetEmb.
                            if (fileNameSplitBySlash.Length >= 6 && "1".Equals(fileNameSplitBySlash[2]) &&
                                "ADV".Equals(fileNameSplitBySlash[3]) &&
                                "Config.eth".Equals(fileNameSplitBySlash[5]))
                            {
                                idFromPck = recordKey = "EthernetEmb";
                            }
                            else if (fileNameSplitBySlash.Length >= 6 && "1".Equals(fileNameSplitBySlash[2]) &&
                                     "ADV".Equals(fileNameSplitBySlash[3]) &&
                                     "Config.sig".Equals(fileNameSplitBySlash[5]))
                            {
                                // Signature files are not written to the model; their bytes are
                                // kept as hex text for EndExecute.
                                ethernetSignature = BitConverter.ToString(fileNamesAndTheirData.Value);
                            }

                            else if (fileNameSplitBySlash.Length >= 6 && "A".Equals(fileNameSplitBySlash[2]) &&
                                     "ADV".Equals(fileNameSplitBySlash[3]) &&
                                     "UAP0".Equals(fileNameSplitBySlash[4]) &&
                                     "Config.sig".Equals(fileNameSplitBySlash[5]))
                            {
                                // The option signature also requires "UAP0" as segment [4], unlike
                                // the embedded signature.
                                optEthernetSignature = BitConverter.ToString(fileNamesAndTheirData.Value);
                            }

                            else if (fileNameSplitBySlash.Length >= 6 && "A".Equals(fileNameSplitBySlash[2]) &&
                                     "ADV".Equals(fileNameSplitBySlash[3]) &&
                                    "Config.eth".Equals(fileNameSplitBySlash[5]))
                            {
                                recordKey = idFromPck = "ComOption";
                            }
                            // Checked after the Ethernet rules, for every module path. For these
                            // files the name is segment [4], for example
                            // "Modules/Conf/C/SFTY/SftyConfig.cfg", the same key tested for
                            // _driveHasSafety.
                            if (continueWithSafetyTransfer && CheckIfSafetyModuleIsPresent())
                            {
                                if (fileNameSplitBySlash.Length >= 5 && "C".Equals(fileNameSplitBySlash[2])
                                    && "SFTY".Equals(fileNameSplitBySlash[3])
                                    && "SftyCstm.cfg".Equals(fileNameSplitBySlash[4]))
                                {
                                    recordKey = idFromPck = "CfgSafetyCustomVar";
                                }
                                if (fileNameSplitBySlash.Length >= 5 && "C".Equals(fileNameSplitBySlash[2])
                                    && "SFTY".Equals(fileNameSplitBySlash[3])
                                    && "SftyConfig.cfg".Equals(fileNameSplitBySlash[4]))
                                {
                                    recordKey = idFromPck = "CfgSafetyConfigurationVar";
                                }
                            }
                        }
                        else if (fileNameSplitBySlash.Length >= 5 && fileNameSplitBySlash[0].Equals("Security") &&
                                fileNameSplitBySlash[1].Equals("1") && fileNameSplitBySlash[2].Equals("ADV")
                             )
                        {
                            recordKey = idFromPck = "SecurityPolicyFileEncoder";
                        }
                        else if (fileNameSplitBySlash.Length >= 5 && fileNameSplitBySlash[0].Equals("Security") &&
                                fileNameSplitBySlash[1].Equals("A") && fileNameSplitBySlash[2].Equals("ADV")
                             && fileNameSplitBySlash[3].Equals("UAP0")
                            )
                        {
                            //Don't update the model if cal is not supported
                            if (!IsOptionModuleSupportsCAL())
                                continue;
                            recordKey = idFromPck = "SecurityPolicyFileEncoderAdvEthOption";
                        }
                        else if (fileNameSplitBySlash.Length >= 5 && fileNameSplitBySlash[0].Equals("Security"))
                        {
                            // Other security paths are matched by the Profinet constants in
                            // segment [2]. CAL support is required, and segment [1] must be "C" or
                            // "A". The handler then picks the V2 encoder when a V2 board is in use
                            // and the V1 encoder otherwise.
                            if (O1CTValueforProfinetV1.Equals(fileNameSplitBySlash[2]) ||
                                O1CTValueforProfinetV2.Equals(fileNameSplitBySlash[2]))
                            {
                                ProfinetCompatibilityHandler profinetHandler = new ProfinetCompatibilityHandler(systemDeviceBrick);
                                //Don't update the model if cal is not supported
                                if (!IsOptionModuleSupportsCAL())
                                    continue;

                                if ("C".Equals(fileNameSplitBySlash[1]) ||
                                    "A".Equals(fileNameSplitBySlash[1]))
                                {

                                    //If hardware is v2 handle it separately here

                                    if (profinetHandler?.IsProfinetV2BoardUsed() == true)
                                    {
                                        recordKey = idFromPck = "SecurityPolicyFileEncoderForProfinetV2";
                                    }
                                    else
                                    {
                                        recordKey = idFromPck = "SecurityPolicyFileEncoderForProfinet";
                                    }
                                }
                            }
                        }
                    }


                    // The id must be a supported entry before any rewrite below. The version
                    // passed to SetFileContent is then looked up with the possibly rewritten id.
                    if (idFromPck != null && dictionaryOfFileNamesAndTheirVersion.ContainsKey(idFromPck))
                    {
                        // The embedded Ethernet file is written as EthernetEmb when the VGP
                        // attribute is "0" and the helper reports no shadow drive. A non-"0" VGP,
                        // a shadow drive or a null helper selects EthernetEmbV2. When the VGP
                        // attribute is missing, the id is left as EthernetEmb, and the downgraded
                        // and normal branches choose in the same way.
                        if (idFromPck.Contains("EthernetEmbV2") || idFromPck.Contains("EthernetEmb"))
                        {

                            var vgpAttr = systemDeviceBrick.ParametersManager.GetAttribute(VGPPath);
                            if (!DowngradedCom())
                            {
                                if (vgpAttr != null)
                                {
                                    if (vgpAttr.AsString().Equals("0"))
                                    {
                                        if (_communicationHelper?.IsShadowDrive() == false)
                                        {
                                            idFromPck = "EthernetEmb";
                                        }
                                        else
                                        {
                                            idFromPck = "EthernetEmbV2";
                                        }
                                    }
                                    else
                                    {
                                        idFromPck = "EthernetEmbV2";
                                    }
                                }
                            }
                            else
                            {
                                if (vgpAttr != null)
                                {
                                    if (vgpAttr.AsString().Equals("0"))
                                    {
                                        if (_communicationHelper?.IsShadowDrive() == false)
                                        {
                                            idFromPck = "EthernetEmb";
                                        }
                                        else
                                        {
                                            idFromPck = "EthernetEmbV2";
                                        }
                                    }
                                    else
                                    {
                                        idFromPck = "EthernetEmbV2";
                                    }
                                }

                            }
                            
                        }
                        // Writes the raw file bytes under the encoder id with its supported
                        // version, the record key and the current use case. Consistency was
                        // disabled in BeforeExecute, so these writes are not checked one by one.
                        deviceParameterModel.SetFileContent(idFromPck, dictionaryOfFileNamesAndTheirVersion[idFromPck],
                            fileNamesAndTheirData.Value, recordKey, currentUC);
                    }
                }
            }
            // The success message appears only for a plain refresh (empty currentUC) on a system
            // device that is not a PS3 FDT; for a "Unity" tool it is sent as an info notification.
            if (isRefreshSuccess)
            {
                SystemDeviceBrick systemDevice = systemDeviceBrick as SystemDeviceBrick;
                if (systemDevice != null && !systemDevice.IsPS3FDT())
                {
                    if (string.IsNullOrEmpty(currentUC))
                    {
                        if (!fdtIdentification.AsString().Contains("Unity"))
                        {
                            MsgConf msg = new MsgConf(MsgIco.msgIco_MsgBoxIco_Information,
                                                      MsgStyle.msgStyle_MsgBoxStyle_System, MsgBt.msgBt_MsgBoxBt_Ok,
                                                      BelroRa.Properties.Resources.
                                                          Message_Title_Refresh_Status);
                            List<string> msgData = new List<string> { BelroRa.Properties.Resources.MESSAGE_REFRESH_SUCCESSFULL };
                            functionManager.DisplayMessageDialogBox(msg, msgData);
                        }
                        else
                        {
                            kernel.ServicesManager.NotifyError(ErrorLevel.Info, BelroRa.Properties.Resources.MESSAGE_REFRESH_SUCCESSFULL);
                        }
                    }
                }
            }

            if (isRefreshSuccess)
            {
                // The device name in the environment model is refreshed only after a decoded
                // package.
                _deviceNameDataHandler?.UpdateDeviceNameToEnvModel(String.Empty);
            }

            return isRefreshSuccess;
        }

        private bool IsOptionModuleSupportsCAL()
        {
            // Returns false when the root device, its extra-data model or the CAL attribute is
            // missing.
            var optionCalSupport = systemDeviceBrick?.ExtraDataParametersManager?.GetAttribute("MDL#Environment|CFG#States|CFG#ApplicativeStates|PRM#CalAttributes|ATB#IsCalOptionCardSupportsCal");
            return optionCalSupport != null && optionCalSupport.AsBoolean();
        }

        private void SetSafetyScreenNavigationAttribute(bool driveSafetyPresent, bool dtmSafetyPresent, bool showOverwrite)
        {
            // The bits are ordered drive, project, overwrite. GetIntFromBitArray gives the first
            // bit the highest weight, so (true, true, false) becomes 6 and (false, true, true)
            // becomes 3.
            var bits = new BitArray(new[] { driveSafetyPresent, dtmSafetyPresent, showOverwrite });
            var intValue = GetIntFromBitArray(bits);

            var safetyUpdateAttribute =
                systemDeviceBrick.ExtraDataParametersManager.GetElement(SafetyScreenNavigationAttributePath)
                    as IAttribute;
            if (safetyUpdateAttribute != null && safetyUpdateAttribute != null)
            {
                // The integer replaces the previous value; a missing attribute makes this method
                // do nothing.
                safetyUpdateAttribute.ChangeFrom(this, intValue);
            }
        }


        /// <summary>
        /// Writes each bit as a decimal digit, first bit first, parses the digits as a decimal
        /// number and reads it back as binary. Trace for bits 1,1,0: the text "110" becomes 110,
        /// and the loop adds 0·1 + 1·2 + 1·4 = 6. With three bits, leading zeros vanish harmlessly,
        /// for example "011" becomes 11 and then 3.
        /// </summary>
        private int GetIntFromBitArray(BitArray bitArray)
        {
            var value = 0;
            var pow = 1;
            StringBuilder stringBuilder = new StringBuilder();
            stringBuilder.Append(string.Empty);
            for (var i = 0; i < bitArray.Length; i++)
            {
                stringBuilder.Append(Convert.ToInt16(bitArray[i]).ToString());
            }

            int intValue = int.Parse(stringBuilder.ToString()); ;

            while (intValue > 0)
            {
                var bit = intValue % 10;
                value += bit * pow;
                intValue = intValue / 10;
                pow *= 2;
            }

            return value;
        }

        private bool CheckIfSafetyModuleIsPresent()
        {
            // The module counts as present only when the O3CT attribute text is exactly "136" or
            // "143"; a missing attribute returns false.
            var drive_sourceAttribute = systemDeviceBrick.ParametersManager.GetAttribute(O3CTParamterPath);
            if (drive_sourceAttribute != null)
            {
                if (drive_sourceAttribute.AsString().Equals("136") || drive_sourceAttribute.AsString().Equals("143"))
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Fills dictionaryOfFileNameAndData from the unzipped files. At least three files are
        /// required, otherwise the dictionary is left empty and nothing is written to the model.
        /// </summary>
        private void DecodeThePckAndCompatibilityFiles()
        {
            dictionaryOfFileNameAndData = new Dictionary<string, byte[]>();
            if (dictionaryOfUploadedFilesAndData != null && dictionaryOfUploadedFilesAndData.Count >= 3)
            {
                foreach (var fileNameAndData in dictionaryOfUploadedFilesAndData)
                {
                    if (fileNameAndData.Key.Equals("Conf.pck"))
                    {
                        // Conf.pck is a sequence of records: a 1-byte name length, the ASCII name,
                        // a 4-byte big-endian data length, then the data. For example, 03 'a' 'b'
                        // 'c' 00 00 01 02 gives a file "abc" with 258 bytes of data.
                        byte[] pckData = fileNameAndData.Value;
                        int offset = 0;
                        while (offset < pckData.Length)
                        {
                            //Name Length
                            byte nameLength = pckData[offset];
                            byte[] fileNameBytes = new byte[(int)nameLength];
                            offset++;
                            // Stops when the name and the length field do not fit in the remaining
                            // bytes; records decoded before that are kept.
                            if (pckData.Length - offset < nameLength + 4)
                                break;

                            //Name
                            Array.Copy(pckData, offset, fileNameBytes, 0, fileNameBytes.Length);
                            string fileName = System.Text.Encoding.ASCII.GetString(fileNameBytes);
                            offset += nameLength;

                            //Length Of data
                            byte[] lengthOfData = new byte[4];
                            Array.Copy(pckData, offset, lengthOfData, 0, lengthOfData.Length);
                            // Reversing the big-endian bytes lets BitConverter.ToUInt32 read the
                            // value correctly on a little-endian machine.
                            Array.Reverse(lengthOfData);
                            uint dataLength = BitConverter.ToUInt32(lengthOfData, 0);
                            offset += lengthOfData.Length;
                            // A data length that goes past the end of the buffer ends decoding
                            // instead of reading beyond it.
                            if (dataLength > (uint)(pckData.Length - offset))
                                break;

                            //Data
                            byte[] data = new byte[dataLength];
                            Array.Copy(pckData, offset, data, 0, data.Length);
                            offset += data.Length;

                            // Names are cleaned so that "/Modules/..." and "Modules/..." give the
                            // same key, which the path split in RefreshConfiguration expects. Of
                            // two records with the same name, the first one is kept.
                            fileName = fileName.Trim('\0');
                            fileName = fileName.TrimStart('/');
                            if (!dictionaryOfFileNameAndData.ContainsKey(fileName))
                                dictionaryOfFileNameAndData.Add(fileName, data);
                        }
                    }
                    else
                    {
                        // Files other than Conf.pck are kept under their zip file name, which lets
                        // "PrdConfigPackCompat.cfg" and "ConfPreset.ini" be matched by name.
                        if (!dictionaryOfFileNameAndData.ContainsKey(fileNameAndData.Key))
                            dictionaryOfFileNameAndData.Add(fileNameAndData.Key, fileNameAndData.Value);
                    }
                }
            }
        }

        /// <summary>
        /// Reads one file from the drive through the "UploadFile" communication service. It returns
        /// the file bytes, or null on timeout, on a short reply or when the drive refuses.
        /// RefreshConfiguration and ValidateRefresh both use it.
        /// </summary>
        private byte[] UploadConfPackageFile(string filePath)
        {
            byte[] confPackageFileData = null;
            bool response = false;
            string errorInDrive = null;
            var isInTimeOut = false;
            object[] confPackageFileContent = null;
            FileTransferArgs uploadConfPackageFile = new FileTransferArgs
            {
                FileOpenMode = "r",
                FilePath = filePath,
                OperationAborted = false
            };
            // No request is sent while the protocols manager is already in timeout.
            if (!protocolsManager.IsInTimeout())
            {
                confPackageFileContent = protocolsManager.ExecuteCommunicationService("UploadFile",
                                                                                  uploadConfPackageFile);
            }
            else
            {
                isInTimeOut = true;
            }
            // The reply is read as [0] success text parsed with Boolean.TryParse, [1] data and [2]
            // drive error text, so at least three elements are required. Unparsable success text
            // counts as failure.
            if (confPackageFileContent != null && confPackageFileContent.Length > 2)
            {
                Boolean.TryParse(confPackageFileContent[0].ToString(), out response);
                if (response)
                    confPackageFileData = confPackageFileContent[1] as byte[];
                else
                    errorInDrive = confPackageFileContent[2] as string;
            }

            // The non-short-circuit | evaluates IsInTimeout again after the request, so a timeout
            // that starts during the transfer also opens the danger screen. That screen runs on a
            // new thread and does not block the return.
            if (protocolsManager.IsInTimeout() | isInTimeOut)
            {
                new Thread(DisplayModalDialogBox).Start();
            }
            // The drive's own error text is shown in a dialog; a failure without text shows
            // nothing.
            if (!response && !string.IsNullOrEmpty(errorInDrive))
            {
                MsgConf msg = new MsgConf(MsgIco.msgIco_MsgBoxIco_Information,
                                                  MsgStyle.msgStyle_MsgBoxStyle_System, MsgBt.msgBt_MsgBoxBt_Ok,
                                                  BelroRa.Properties.Resources.
                                                      Message_Title_Refresh_Status);
                List<string> msgData = new List<string> { errorInDrive };
                (deviceBrick as DeviceBrick)?.functionManager.DisplayMessageDialogBox(msg, msgData);
            }

            return confPackageFileData;
        }

        private void UnZipTheConfPackageFile(byte[] confPackageFileData)
        {

            // The package is a zip archive read from memory with the Ionic library, and the
            // dictionary is replaced on each call.
            using (ZipInputStream zipInputStream = new ZipInputStream(new MemoryStream(confPackageFileData)))
            {
                dictionaryOfUploadedFilesAndData = new Dictionary<string, byte[]>();
                ZipEntry zipEntry;
                while ((zipEntry = zipInputStream.GetNextEntry()) != null)
                {
                    if (!zipEntry.IsDirectory && zipEntry.FileName != null)
                    {
                        // Only the part after the last '/' is kept; for example, "a/b/Conf.pck"
                        // becomes "Conf.pck".
                        int lastPosOfSlash = zipEntry.FileName.LastIndexOf("/", StringComparison.Ordinal);
                        string filename = zipEntry.FileName;
                        if (lastPosOfSlash != -1)
                        {
                            lastPosOfSlash++;
                            filename =
                                zipEntry.FileName.Substring(lastPosOfSlash, zipEntry.FileName.Length - lastPosOfSlash);
                        }
                        // Any read error ends unzipping but keeps the entries already added, so a
                        // partial package can still be decoded.
                        try
                        {
                            if (!dictionaryOfUploadedFilesAndData.ContainsKey(filename))
                            {
                                // The buffer is sized from the entry header's uncompressed size,
                                // and Read is repeated until it is filled.
                                var fileContents = new byte[zipEntry.UncompressedSize];
                                int offset = 0, read;
                                while (offset < fileContents.Length && (read = zipInputStream.Read(fileContents, offset, fileContents.Length - offset)) > 0)
                                {
                                    offset += read;
                                }
                                dictionaryOfUploadedFilesAndData.Add(filename, fileContents);
                            }
                        }
                        catch (Exception)
                        {
                            return;
                        }
                    }
                }

            }
        }

        /// <summary>
        /// Consistency is re-enabled first, before any post-upload change, and the status bar is
        /// reset at the end whatever happened earlier.
        /// </summary>
        public override void EndExecute()
        {
            if (_fortisParametersManagerPort != null)
            {
                _fortisParametersManagerPort.EnableConsistency();
            }
            var signatureCompare = false;
            // The drive signature is read again only after a successful refresh; equal signatures
            // before and after allow the counter updates below.
            if (refreshSuccessed)
            {
                driveSignatureAfter = DeviceConfigStateCounterUtility.GetSignatureFromDrive(deviceBrick);
                if (driveSignatureAfter.Equals(driveSignatureBefore))
                    signatureCompare = true;
            }
            // Post-upload work needs both an executed upload and success, so the skipped
            // equal-data case does nothing here.
            if (IsRefreshExecuted && refreshSuccessed)
            {
                // Online compare only runs its PostUpload step and updates no counters, IP data or
                // CUS configuration.
                if ("OnlineCompare".Equals(currentUC))
                {
                    ReadParamsUtility readParamsUtility = new ReadParamsUtility();
                    readParamsUtility.PostUpload(deviceBrick, PARAMETER_VALUES_TO_UPDATE_FROM_DRIVE_GROUP,
                                                       "OnlineCompare");
                }
                else if (deviceBrick != null)
                {
                    if (signatureCompare)
                    {
                        // Counters and both Ethernet signatures are stored as coming from drive
                        // and DTM only when the drive signature did not change during the refresh.
                        DeviceConfigStateCounterUtility.UpdateDeviceConfigCounters(deviceBrick,
                                                                                   DeviceConfigStateCounterUtility
                                                                                       .StateOperation
                                                                                       .UpdateFromDriveAndDtm);

                        DeviceConfigStateCounterUtility.UpdateEthernetSignature(configStateParam, ethernetSignature,
                                                                                DeviceConfigStateCounterUtility.StateOperation.UpdateFromDriveAndDtm);

                        DeviceConfigStateCounterUtility.UpdateOptionEthernetSignature(configStateParam, optEthernetSignature, DeviceConfigStateCounterUtility.StateOperation.UpdateFromDriveAndDtm);

                    }
                    ReadParamsUtility readParamsUtility = new ReadParamsUtility();
                    readParamsUtility.PostUpload(deviceBrick, PARAMETER_VALUES_TO_UPDATE_FROM_DRIVE_GROUP, string.Empty);
                    //DpAC only after refresh
                    if (communicationCardExists)
                    {
                        if (deviceParameterModel?.GetGroup(DpacSupportedParameters) != null)
                        {
                            readParamsUtility.PostUpload(deviceBrick, DpacSupportedParameters, string.Empty);
                        }
                    }
                    // Compares project and device IP data and writes the device IP into the model.
                    CheckIPRelatedInfoAfterUpload();

                    //Update the CUS Configuration parameter model
                    IConfiguration ramConfiguration = deviceParameterModel.GetConfiguration("RAM");
                    if (ramConfiguration != null)
                    {

                        IParameter cnfsPrm = ramConfiguration.GetParameter("CNFS");
                        if (cnfsPrm != null)
                        {
                            IAttribute cnfsValueAfterRefresh = cnfsPrm.GetAttribute("Value");
                            if (cnfsValueAfterRefresh != null)
                            {
                                if (cnfsValueAfterRefresh != null)
                                {
                                    string cnfsValueBefore = cnfsValueBeforeExecuteText;
                                    string cnfsValueAfter = cnfsValueAfterRefresh.AsString();

                                    if (!string.IsNullOrEmpty(cnfsValueBefore)
                                        && !string.IsNullOrEmpty(cnfsValueAfter)
                                        && cnfsValueBefore == cnfsValueAfter
                                        && !cnfsValueAfter.Equals("CNF0", StringComparison.InvariantCultureIgnoreCase)
                                        && !cnfsValueAfter.Equals("NO", StringComparison.InvariantCultureIgnoreCase))
                                    {
                                        //if cnfs Value is not changed, copy the custom Configuration  additionly
                                        string cusConfigurationValue = GetCusConfiguration_Value(cnfsValueAfter);
                                        if (!string.IsNullOrEmpty(cusConfigurationValue))
                                        {
                                            _fortisParametersManagerPort?.CopyConfiguration(cusConfigurationValue, "Value",
                                                                                               ramConfiguration,
                                                                                               ramConfiguration);
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
            }
            // Clears the label and the bar value and turns off rolling mode, undoing the changes
            // from DoExecute and NotifyProgress.
            if (currentOperationLabelAttribute != null)
            {
                currentOperationLabelAttribute.ChangeFromString(this, string.Empty);
            }
            if (progressBarValueAttribute != null)
            {
                progressBarValueAttribute.ChangeFromString(this, "0");
            }
            if (progressBarRollingModeAttr != null)
            {
                progressBarRollingModeAttr.ChangeFrom(this, false);
            }
            base.EndExecute();
        }
        //Function for CUS
        private string GetCusConfiguration_Value(string cnfsValue)
        {
            string result = string.Empty;

            string cusConfigurationZero = "CusConf0Value";
            string cusConfigurationOne = "CusConf1Value";
            string cusConfigurationTwo = "CusConf2Value";
            string cusConfigurationThree = "CusConf3Value";

            switch (cnfsValue)
            {
                case "CNF0":
                    result = cusConfigurationZero;
                    break;
                case "CNF1":
                    result = cusConfigurationOne;
                    break;
                case "CNF2":
                    result = cusConfigurationTwo;
                    break;
                case "CNF3":
                    result = cusConfigurationThree;
                    break;
            }

            return result;
        }

        protected object[] ProtectionUnlock(IDeviceBrick device, int currentAction)
        {
            object[] result = null;
            // Returns null when the device has no "ProtectionUnlock" service, and DoExecute
            // reports that as a failed unlock.
            if (device.SynchronousServiceExists("ProtectionUnlock"))
            {
                result = device.ExecuteSynchronousDeviceService(
                    "ProtectionUnlock", currentAction);
            }
            return result;
        }

        /// <summary>
        /// Started on its own thread by UploadConfPackageFile. It shows the transfer-interruption
        /// screen through the first registered FunctionsManagerBrick, and does nothing when none
        /// exists.
        /// </summary>
        public void DisplayModalDialogBox()
        {
            IList<FunctionsManagerBrick> functionsManager = kernel.ElementsProvider.GetElements<FunctionsManagerBrick>();
            if (functionsManager.Count > 0)
                functionsManager[0].DisplayComplexDialogBoxNoBorder("TransferInterruptionDangerScreen", null);
        }

        protected void ProtectionRelock(IDeviceBrick device, string userPassword)
        {
            // Does nothing when the device has no "ProtectionRelock" service.
            if (device.SynchronousServiceExists("ProtectionRelock"))
            {
                device.ExecuteSynchronousDeviceService(
                    "ProtectionRelock", userPassword);
            }
        }

        /// <summary>
        /// A null title with both counts at 0 clears the label and sets the bar to 0. Otherwise the
        /// bar shows current·100/total, capped at 100 when current reaches total; for example, 50
        /// of 200 gives 25, and 0 of 0 gives 100.
        /// </summary>
        protected void NotifyProgress(string title, uint total, uint current)
        {
            if (title == null && total == 0 &&
                current == 0)
            {
                if (currentOperationLabelAttribute != null)
                {
                    currentOperationLabelAttribute.ChangeFromString(this, string.Empty);
                }
                if (progressBarValueAttribute != null)
                {
                    progressBarValueAttribute.ChangeFromString(this, "0");
                }
            }
            else
            {
                UInt16 currentPercentage = 0;
                if (current >= total)
                {
                    currentPercentage = 100;
                }
                else
                {
                    currentPercentage = (UInt16)((current * 100) / total);
                }
                if (progressBarValueAttribute != null)
                {
                    progressBarValueAttribute.ChangeFromString(this,
                                                               currentPercentage.ToString(CultureInfo.InvariantCulture));
                }
                if (currentOperationLabelAttribute != null)
                {
                    currentOperationLabelAttribute.ChangeFromString(this, title);
                }
            }
        }

        private void CheckIPRelatedInfoBeforeUpload()
        {
            // Runs only for the control-interface-plus kernel, and reads the project's IP data
            // from the RAM configuration before the upload changes it.
            if (kernel != null && kernel.IsControlInterfacePlus)
            {
                IConfiguration ramConfiguration = deviceParameterModel.GetConfiguration("RAM");
                if (!communicationCardExists)
                {
                    //is IP info from embedded or option
                    projectEthernetInfo = ReadParamsUtility.GetEmbeddedEthernetInfoFromProject(ramConfiguration);
                }
                else
                {
                    projectEthernetInfo = ReadParamsUtility.GetOptionEthernetInfoFromProject(ramConfiguration);
                }
            }
        }

        /// <summary>
        /// Reads the device IP data after the upload. For the control-interface-plus kernel, a
        /// difference from the project data saved in BeforeExecute stores both as XML, toggles the
        /// refresh flag, shows a warning dialog and resets the configuration-state counters. The
        /// device IP is then written into the model.
        /// </summary>
        private void CheckIPRelatedInfoAfterUpload()
        {
            IAttribute refreshIpInfAttrb =
               systemDeviceBrick.ExtraDataParametersManager.GetAttribute("MDL#Environment|CFG#ApplicativeStates|ATB#RefreshIpInfo");
            IConfiguration ramConfiguration = deviceParameterModel.GetConfiguration("RAM");

            deviceEthernetInfo = ReadParamsUtility.GetEmbeddedEthernetInfoFromDevice(deviceBrick, ramConfiguration);
            if (communicationCardExists)
            {
                deviceOptionEthernetInfo = ReadParamsUtility.GetOptionEthernetInfoFromDevice(deviceBrick, ramConfiguration);
            }

            if (kernel != null && kernel.IsControlInterfacePlus)
            {

                if (!communicationCardExists)
                {
                    IAttribute projectEthernetInfoAttr =
                systemDeviceBrick.ExtraDataParametersManager.GetAttribute("MDL#Environment|CFG#ApplicativeStates|ATB#ProjectIpInfo");

                    IAttribute deviceEthernetInfoAttr =
                        systemDeviceBrick.ExtraDataParametersManager.GetAttribute("MDL#Environment|CFG#ApplicativeStates|ATB#DeviceIpInfo");

                    // A null project value, when the control-interface flag was not set in
                    // BeforeExecute, skips the comparison.
                    if (projectEthernetInfo != null && !projectEthernetInfo.Equals(deviceEthernetInfo))
                    {
                        AddObjectToString(projectEthernetInfoAttr, deviceEthernetInfoAttr, refreshIpInfAttrb);
                        // The last dialog argument is true only for a tool whose name contains
                        // "Unity".
                        if (!fdtIdentification.AsString().Contains("Unity"))
                        {
                            (deviceBrick as DeviceBrick)?.functionManager.DisplayComplexDialogBox("UploadEthernetWarningDialog",
                                projectEthernetInfo, deviceEthernetInfo, true, false);
                        }
                        else
                        {
                            (deviceBrick as DeviceBrick)?.functionManager.DisplayComplexDialogBox("UploadEthernetWarningDialog",
                                projectEthernetInfo, deviceEthernetInfo, true, true);
                        }
                        if (configStateParam != null)
                        {
                            configStateParam.ResetToDefaultValue();
                        }
                    }
                }
                else
                {
                    IAttribute projectEthernetInfoAttr =
                   systemDeviceBrick.ExtraDataParametersManager.GetAttribute("MDL#Environment|CFG#ApplicativeStates|ATB#ProjectOptionIpInfo");

                    IAttribute deviceEthernetInfoAttr =
                        systemDeviceBrick.ExtraDataParametersManager.GetAttribute("MDL#Environment|CFG#ApplicativeStates|ATB#DeviceOptionIpInfo");

                    if (projectEthernetInfo != null && !projectEthernetInfo.Equals(deviceOptionEthernetInfo))
                    {
                        AddObjectToString(projectEthernetInfoAttr, deviceEthernetInfoAttr, refreshIpInfAttrb);
                        if (!fdtIdentification.AsString().Contains("Unity"))
                        {
                            (deviceBrick as DeviceBrick).functionManager.DisplayComplexDialogBox("UploadEthernetWarningDialog",
                                projectEthernetInfo, deviceOptionEthernetInfo, true, false);
                        }
                        else
                        {
                            (deviceBrick as DeviceBrick).functionManager.DisplayComplexDialogBox("UploadEthernetWarningDialog",
                                            projectEthernetInfo, deviceOptionEthernetInfo, true, true);
                        }
                        if (configStateParam != null)
                        {
                            configStateParam.ResetToDefaultValue();
                        }
                    }
                }
            }
            // Exceptions from either IP update are discarded, so parts already written stay in the
            // model.
            try
            {
                UpdateIpInModel(deviceEthernetInfo);
                if (communicationCardExists)
                {
                    UpdateIpInModelOption(deviceOptionEthernetInfo);
                }
            }
            catch (Exception)
            {
                // ignored
            }

        }

        private void UpdateIpInModel(EthernetInfo ethernetInfo)
        {
            if (deviceParameterModel != null)
            {
                IConfiguration RAMConf = deviceParameterModel.GetConfiguration("RAM");
                IConfiguration ramEmbeddedIpadress = RAMConf;
                // Writes only when the IM00 value is not zero. Its value object is cast to short,
                // and all three strings must be non-null.
                if (ramEmbeddedIpadress != null && ((short)((IAttribute)ramEmbeddedIpadress.GetParameter("IM00").GetAttribute("Value")).AsObject()) != 0)
                {
                    if (ethernetInfo.IPAddess != null && ethernetInfo.SubnetMask != null && ethernetInfo.Gateway != null)
                    {
                        IPAddress IPA;
                        if (IPAddress.TryParse(ethernetInfo.IPAddess, out IPA))
                        {
                            byte[] ModifiedIPValue = IPA.GetAddressBytes();

                            IExtendedAttribute IC01Value = ramEmbeddedIpadress.GetParameter("IC01").GetAttribute("Value");
                            IExtendedAttribute IC02Value = ramEmbeddedIpadress.GetParameter("IC02").GetAttribute("Value");
                            IExtendedAttribute IC03Value = ramEmbeddedIpadress.GetParameter("IC03").GetAttribute("Value");
                            IExtendedAttribute IC04Value = ramEmbeddedIpadress.GetParameter("IC04").GetAttribute("Value");

                            IC01Value.ChangeFrom(this, ModifiedIPValue[0], true);
                            IC02Value.ChangeFrom(this, ModifiedIPValue[1], true);
                            IC03Value.ChangeFrom(this, ModifiedIPValue[2], true);
                            IC04Value.ChangeFrom(this, ModifiedIPValue[3], true);
                        }

                        // The mask and the gateway are parsed on their own, so an unparsable
                        // address does not stop them being written.
                        IPAddress IPSM;
                        if (IPAddress.TryParse(ethernetInfo.SubnetMask, out IPSM))
                        {
                            byte[] ModifiedSubnetmaskValue = IPSM.GetAddressBytes();
                            IExtendedAttribute IM01Value = ramEmbeddedIpadress.GetParameter("IM01").GetAttribute("Value");
                            IExtendedAttribute IM02Value = ramEmbeddedIpadress.GetParameter("IM02").GetAttribute("Value");
                            IExtendedAttribute IM03Value = ramEmbeddedIpadress.GetParameter("IM03").GetAttribute("Value");
                            IExtendedAttribute IM04Value = ramEmbeddedIpadress.GetParameter("IM04").GetAttribute("Value");

                            IM01Value.ChangeFrom(this, ModifiedSubnetmaskValue[0], true);
                            IM02Value.ChangeFrom(this, ModifiedSubnetmaskValue[1], true);
                            IM03Value.ChangeFrom(this, ModifiedSubnetmaskValue[2], true);
                            IM04Value.ChangeFrom(this, ModifiedSubnetmaskValue[3], true);
                        }

                        IPAddress IPG;
                        if (IPAddress.TryParse(ethernetInfo.Gateway, out IPG))
                        {
                            byte[] ModifiedGatewayValue = IPG.GetAddressBytes();
                            IExtendedAttribute IG01Value = ramEmbeddedIpadress.GetParameter("IG01").GetAttribute("Value");
                            IExtendedAttribute IG02Value = ramEmbeddedIpadress.GetParameter("IG02").GetAttribute("Value");
                            IExtendedAttribute IG03Value = ramEmbeddedIpadress.GetParameter("IG03").GetAttribute("Value");
                            IExtendedAttribute IG04Value = ramEmbeddedIpadress.GetParameter("IG04").GetAttribute("Value");

                            IG01Value.ChangeFrom(this, ModifiedGatewayValue[0], true);
                            IG02Value.ChangeFrom(this, ModifiedGatewayValue[1], true);
                            IG03Value.ChangeFrom(this, ModifiedGatewayValue[2], true);
                            IG04Value.ChangeFrom(this, ModifiedGatewayValue[3], true);

                        }
                    }

                }
            }
        }

        private void UpdateIpInModelOption(EthernetInfo ethernetInfo)
        {
            if (deviceParameterModel != null)
            {
                IConfiguration RAMConf = deviceParameterModel.GetConfiguration("RAM");
                IConfiguration ramCommOptionIpadress = RAMConf;
                // The option copy of UpdateIpInModel is gated on IM10. There is no null check on
                // the strings, but IPAddress.TryParse returns false for null, which skips that
                // part.
                if (ramCommOptionIpadress != null && ((short)((IAttribute)ramCommOptionIpadress.GetParameter("IM10").GetAttribute("Value")).AsObject()) != 0)
                {
                    IPAddress IPA;
                    if (IPAddress.TryParse(ethernetInfo.IPAddess, out IPA))
                    {
                        // The address bytes go to IC11..IC14, the mask to IM11..IM14 and the
                        // gateway to IG11..IG14, in byte order.
                        byte[] ModifiedIPValue = IPA.GetAddressBytes();

                        IExtendedAttribute IC11Value = ramCommOptionIpadress.GetParameter("IC11").GetAttribute("Value");
                        IExtendedAttribute IC12Value = ramCommOptionIpadress.GetParameter("IC12").GetAttribute("Value");
                        IExtendedAttribute IC13Value = ramCommOptionIpadress.GetParameter("IC13").GetAttribute("Value");
                        IExtendedAttribute IC14Value = ramCommOptionIpadress.GetParameter("IC14").GetAttribute("Value");

                        IC11Value.ChangeFrom(this, ModifiedIPValue[0], true);
                        IC12Value.ChangeFrom(this, ModifiedIPValue[1], true);
                        IC13Value.ChangeFrom(this, ModifiedIPValue[2], true);
                        IC14Value.ChangeFrom(this, ModifiedIPValue[3], true);
                    }

                    IPAddress IPSM;
                    if (IPAddress.TryParse(ethernetInfo.SubnetMask, out IPSM))
                    {
                        byte[] ModifiedSubnetmaskValue = IPSM.GetAddressBytes();

                        IExtendedAttribute IM11Value = ramCommOptionIpadress.GetParameter("IM11").GetAttribute("Value");
                        IExtendedAttribute IM12Value = ramCommOptionIpadress.GetParameter("IM12").GetAttribute("Value");
                        IExtendedAttribute IM13Value = ramCommOptionIpadress.GetParameter("IM13").GetAttribute("Value");
                        IExtendedAttribute IM14Value = ramCommOptionIpadress.GetParameter("IM14").GetAttribute("Value");

                        IM11Value.ChangeFrom(this, ModifiedSubnetmaskValue[0], true);
                        IM12Value.ChangeFrom(this, ModifiedSubnetmaskValue[1], true);
                        IM13Value.ChangeFrom(this, ModifiedSubnetmaskValue[2], true);
                        IM14Value.ChangeFrom(this, ModifiedSubnetmaskValue[3], true);
                    }

                    IPAddress IPG;
                    if (IPAddress.TryParse(ethernetInfo.Gateway, out IPG))
                    {
                        byte[] ModifiedGatewayValue = IPG.GetAddressBytes();

                        IExtendedAttribute IG11Value = ramCommOptionIpadress.GetParameter("IG11").GetAttribute("Value");
                        IExtendedAttribute IG12Value = ramCommOptionIpadress.GetParameter("IG12").GetAttribute("Value");
                        IExtendedAttribute IG13Value = ramCommOptionIpadress.GetParameter("IG13").GetAttribute("Value");
                        IExtendedAttribute IG14Value = ramCommOptionIpadress.GetParameter("IG14").GetAttribute("Value");

                        IG11Value.ChangeFrom(this, ModifiedGatewayValue[0], true);
                        IG12Value.ChangeFrom(this, ModifiedGatewayValue[1], true);
                        IG13Value.ChangeFrom(this, ModifiedGatewayValue[2], true);
                        IG14Value.ChangeFrom(this, ModifiedGatewayValue[3], true);
                    }

                }
            }
        }


        private void AddObjectToString(IAttribute projectIpInfoAttrib, IAttribute deviceIpInfoAttrib, IAttribute refreshIpInfoAttrb)
        {
            try
            {
                // Both target attributes and the project data must exist. Otherwise no XML is
                // written and the refresh flag is not toggled.
                if (projectIpInfoAttrib != null && deviceIpInfoAttrib != null)
                {
                    if (projectEthernetInfo != null)
                    {
                        StringBuilder projectStrinBuilder = new StringBuilder();
                        using (var sw = new StringWriter(projectStrinBuilder))
                        {
                            // The project and device data are stored as XML text; the device data
                            // is the option data when the communication card is present.
                            XmlSerializer xmlserializer = new XmlSerializer(typeof(EthernetInfo));
                            xmlserializer.Serialize(sw, projectEthernetInfo);
                        }

                        projectIpInfoAttrib.ChangeFrom(this, projectStrinBuilder.ToString(), true);

                        StringBuilder deviceStrinBuilder = new StringBuilder();
                        using (var sw = new StringWriter(deviceStrinBuilder))
                        {
                            XmlSerializer xmlserializer = new XmlSerializer(typeof(EthernetInfo));
                            xmlserializer.Serialize(sw, communicationCardExists?deviceOptionEthernetInfo:deviceEthernetInfo);
                        }

                        deviceIpInfoAttrib.ChangeFrom(this, deviceStrinBuilder.ToString(), true);
                        if (refreshIpInfoAttrb != null)
                        {
                            // The flag is inverted, not set, so every mismatch changes its value
                            // for whatever watches the attribute.
                            refreshIpInfoAttrb.ChangeFrom(this, !refreshIpInfoAttrb.AsBoolean(), true);
                        }
                    }

                }
            }
            catch (Exception)
            {
            }
        }



        /// <summary>
        /// Returns true for NONE; false when the parameters service is not registered, or when the
        /// service returns no boolean. The caller treats false as a user cancel.
        /// </summary>
        private bool ValidateModification(TypeOfDatasetChange typeOfDatasetChange)
        {
            // NONE is accepted without calling the service. Any other change type is sent as a
            // SetDatasetChange request, and the returned boolean becomes the result.
            bool operationDone = typeOfDatasetChange == TypeOfDatasetChange.NONE;
            const string parametersService = "ParametersManagerServices";
            if (typeOfDatasetChange != TypeOfDatasetChange.NONE)
            {
                if (kernel.ServicesManager.SynchronousServiceRegistered(parametersService))
                {
                    const PMServicesType paramType = PMServicesType.PMServicesType_SetDatasetChange;
                    object[] parameters = { paramType, typeOfDatasetChange };
                    object[] eventResult = kernel.ServicesManager.ExecuteInternalService(parametersService, parameters);

                    if (eventResult != null && eventResult.Length > 0 && eventResult[0] is Boolean)
                    {
                        operationDone = (Boolean)eventResult[0];
                    }
                }
            }

            return operationDone;
        }

        /// <summary>
        /// Returns false with no cancel when the DTM state is "SYNC", and true when the kernel is
        /// not control interface plus. It also returns true early when the embedded Ethernet file
        /// cannot be uploaded. Otherwise it uploads the Ethernet files, validates them against the
        /// model and asks ValidateModification whether to continue.
        /// </summary>
        private bool ValidateRefresh(out bool userCancelled)
        {
            userCancelled = false;
            bool operationDone = false;
            if (!"SYNC".Equals(dtmSynchonized.AsString()))
            {
                if (kernel != null && kernel.IsControlInterfacePlus)
                {
                    TypeOfDatasetChange advFilesResultModalOrAdditional = TypeOfDatasetChange.NONE;
                    TypeOfDatasetChange result = TypeOfDatasetChange.NONE;
                    TypeOfDatasetChange iMXXFileResult = TypeOfDatasetChange.NONE;
                    if (communicationCardExists)
                    {
                        // Only elements [0] (file path) and [1] (encoder name) are used; the
                        // option file is checked only when both are non-empty.
                        string[] advEthernetFilesInfo = GetAdvEthernetFilesInfo();

                        if (advEthernetFilesInfo != null && advEthernetFilesInfo.Length >= 3)
                        {
                            string uploadOptionIPInfo = advEthernetFilesInfo[0];
                            string encoderIDAdvEthernetOptionFile = advEthernetFilesInfo[1];

                            if (!String.IsNullOrEmpty(uploadOptionIPInfo) &&
                                !String.IsNullOrEmpty(encoderIDAdvEthernetOptionFile))
                            {
                                byte[] confPackageFileData = UploadConfPackageFile(uploadOptionIPInfo);
                                if (confPackageFileData != null)
                                    advFilesResultModalOrAdditional =
                                        deviceParameterModel.ValidateFileContent(encoderIDAdvEthernetOptionFile, "V1", confPackageFileData, string.Empty);
                            }
                        }
                    }
                    // The embedded file is checked only when the option check found no change or a
                    // modification.
                    if (advFilesResultModalOrAdditional == TypeOfDatasetChange.NONE ||
                        advFilesResultModalOrAdditional == TypeOfDatasetChange.MODIFIED)
                    {
                        byte[] imXXFileData = UploadConfPackageFile("Proc:/Mod/Conf/1/ADV/IPCL/Config.eth");
                        if (imXXFileData == null)
                        {
                            // An embedded file that cannot be read ends validation with true, so
                            // the refresh goes ahead without asking the user.
                            return true;
                        }
                        string imXXFileRecordKey = null;
                        // The embedded file's record key comes from the model's
                        // "Ethernet_Embedded_EncoderFile_Name" parameter value.
                        IParameter encoderIDModalFile = deviceParameterModel.GetConfiguration("EtherNetFileRelatedParameters")
                            .GetParameter("Ethernet_Embedded_EncoderFile_Name");
                        if (encoderIDModalFile != null)
                        {
                            imXXFileRecordKey =
                                encoderIDModalFile.GetAttribute("Value")
                                    .AsString();
                        }
                        if (imXXFileData != null)
                            iMXXFileResult =
                                deviceParameterModel.ValidateFileContent(imXXFileRecordKey, "V1", imXXFileData, string.Empty);
                    }
                    // The two results are combined with a bitwise OR before one confirmation
                    // request.
                    result = advFilesResultModalOrAdditional | iMXXFileResult;

                    // A false reply from ValidateModification is treated as a user cancel.
                    userCancelled = !ValidateModification(result);

                    operationDone = !userCancelled;
                }
                else
                    operationDone = true;
            }
            return operationDone;

        }
        /// <summary>
        /// Returns the option file path, the option encoder name and the signature path, with both
        /// paths prefixed by "Proc:/Mod". Without the configuration, the paths are "Proc:/Mod" and
        /// the name is empty, which makes ValidateRefresh skip the option file.
        /// </summary>
        private string[] GetAdvEthernetFilesInfo()
        {
            IConfiguration ethernetFileRelatedParametersConf = deviceParameterModel.GetConfiguration("EtherNetFileRelatedParameters");
            string fileSubPath = string.Empty;
            string optionEncoderFileName = string.Empty;
            string signature = string.Empty;
            if (ethernetFileRelatedParametersConf != null)
            {
                IParameter encodeidoptionprm =
                   ethernetFileRelatedParametersConf.GetParameter("Ethernet_Option_EncoderFile_Name");
                if (encodeidoptionprm != null)
                {
                    optionEncoderFileName = encodeidoptionprm.GetAttribute("Value").AsString();
                }

                IParameter ethernetOptionFilePath =
                    ethernetFileRelatedParametersConf.GetParameter("Ethernet_Option_File_Path");

                if (ethernetOptionFilePath != null)
                {
                    fileSubPath = ethernetOptionFilePath.GetAttribute("Value").AsString();
                }
                //Check the downgraded type
                 var currentFWVersion = "";
                // The firmware version is checked only in downgraded communication mode.
                var firmwareVersionAttr = systemDeviceBrick.ParametersManager.GetAttribute(FirmwareVersionPath);
                 if(firmwareVersionAttr != null)
                 {
                     currentFWVersion = firmwareVersionAttr.AsString();
                 }
                
                 if (DowngradedCom())
                 {
                     // The listed firmware versions clear the path and the encoder name, which
                     // turns the option file check off. Any other version in downgraded mode uses
                     // the fixed UAP0 paths and "ComOption".
                     if (currentFWVersion.Equals("V1.1IEXX") || currentFWVersion.Equals("V1.2IEXX") ||
                              currentFWVersion.Equals("V1.3IEXX")
                              || currentFWVersion.Equals("V1.4IEXX") || currentFWVersion.Equals("V1.5IEXX") ||
                              currentFWVersion.Equals("V1.6IEXX")
                              || currentFWVersion.Equals("V1.7IEXX") || currentFWVersion.Equals("V1.8IEXX") ||
                              currentFWVersion.Equals("V1.9IEXX")
                              || currentFWVersion.Equals("V2.1IEXX") || currentFWVersion.Equals("V2.1IEXX") ||
                              currentFWVersion.Equals("V2.2IEXX")
                              || currentFWVersion.Equals("V2.3IEXX") || currentFWVersion.Equals("V3.1IEXX") ||
                              currentFWVersion.Equals("V3.2IEXX")
                              || currentFWVersion.Equals("V3.3IEXX") || currentFWVersion.Equals("V3.4IEXX") ||
                              currentFWVersion.Equals("V3.5IEXX")
                              || currentFWVersion.Equals("V3.6IEXX") || currentFWVersion.Equals("V3.7IEXX"))
                     {
                         fileSubPath = String.Empty;
                         signature = String.Empty;
                         optionEncoderFileName = String.Empty;
                     }
                     else
                     {
                         fileSubPath = "/Conf/A/ADV/UAP0/Config.eth";
                         signature = "/Conf/A/ADV/UAP0/Config.sig";
                         optionEncoderFileName = "ComOption";
                     }
                 }
                 else
                 {
                     // Outside downgraded mode, the path and encoder name from the model are kept,
                     // and only the signature path is fixed.
                     signature = "/Conf/A/ADV/UAP0/Config.sig";
                 }
            }
            return new string[] { ("Proc:/Mod" + fileSubPath), optionEncoderFileName, "Proc:/Mod" + signature };
        }
    }

}
