/*
 * Loads a drive's configuration into the DeviceParameters model by reading a zipped configuration
 * package over the active protocol. BeforeExecute prepares shared state: the progress XML, the
 * cached supported-file list, the communication-card flag and the project IP settings; it also
 * disables consistency checks. DoExecute first checks firmware compatibility and the drive's
 * protection state and session, and then calls LoadFromDevice, unlocking the drive before and
 * relocking it after when needed. LoadFromDevice fetches ConfPackage.cfg, unzips it, splits its
 * Conf.pck archive into files, and hands each file to the model through an encoder chosen from the
 * file's path. EndExecute re-enables consistency, saves configuration counters when the drive
 * signature did not change during the upload, reconciles IP settings, refreshes APM and simulation
 * states, and disconnects. When device recovery mode is on, all three phases return at once
 * without doing anything.
 */
using System;
using System.Net;
using System.Collections.Generic;
using System.Xml;
using System.Text;
using System.Threading;
using System.Collections;
using System.Security;
using System.Security.Cryptography;
using ArchitectureLayer.Architecture.Attributes;
using ArchitectureLayer.Services;
using BelroRa.Common;
using BelroRa.Common.CompatibilityDialogBoxes;
using CommonParameterTemplates;
using FortisParametersManager;
using ParametersManager.Services;
using ParametersManager.Valorizations.Attributes;
using ParametersManager.Valorizations.Configurations;
using ParametersManager.Valorizations.Groups;
using ParametersManager.Valorizations.Model;
using ParametersManager.Valorizations.Parameters;
using FMP.FileTransfert;
using CommonDtmShared.Protection;
using CommonDtmShared.Ethernet;
using System.Globalization;
using Ionic.Zip;
using System.IO;
using System.Diagnostics;
using CommonDtmShared.DeviceConfigurationCountersImpl;
using RENLAVO.SysDev.Architecture;
using RENLAVO.FM;
using RENLAVO.ProtMgr.Architecture;
using RENLAVO.FM.Architecture;
using KernelInterfaces.Architecture;
using KernelInterfaces.Techno;
using CommonDtmShared.PanelBuilder;
using BriraTix.Identification;

namespace BelroRa.Upload
{
    /// <summary>
    /// Initial version of the upload service. It will upload all the parameters from the drive.
    /// </summary>
    [DefaultServiceAttribute(true)]
    public class UploadDriveV1: SynchronousService
    {
        #region Protected constants

        /// <summary>
        /// Names of the two attributes on the OnProgress element; NotifyProgress fills them and
        /// sends the element's XML with each OnProgress event.
        /// </summary>
        private const string TitleAttributeName = "title";
        private const string PercentAttributeName = "percent";
        /// <summary>
        /// Suffixes matched with EndsWith against the current use case; when either matches,
        /// DoExecute asks the protection service for a different operation code and skips the
        /// relock that uses the typed password.
        /// </summary>
        private const string ConnectFromOfflineProject = "ConnectToDevice";
        private const string ConnectFromHomePage = "CreateProjectOnlineAction";
        /// <summary>
        /// Compatibility and downgraded-mode values compared with the environment attributes in
        /// CheckForFirmwareCompatibility and ShowQuestionBox.
        /// </summary>
        private const string _DOWNLOAD_ONLY_MODE = "DOWNLOAD_ONLY";
        private const string _DRIVE_SUPR_CMPT_MODE = "DRIVE_SUP";
        private const string _DRIVE_LESS_CMPT_MODE = "DRIVE_LESS";
        private const string _DRIVE_INCONST_CMPT_MODE = "DRIVE_INCONSISTENT";
        private const string _DEVICE_INCONST_CMPT_MODE = "DEVICE_INCONSISTENT";
        private const string UploadDeviceServiceId = "UploadDevice";
        private const string _NUTRAL_CMPT_MODE = "NUTRAL";
        private const string PARAMETER_VALUES_TO_UPDATE_FROM_DRIVE_GROUP = "ParameterValuesToUpdateFromDrive";
        private const string SafetyDisplayUpdateServiceLauncher = "SafetyDisplayUpdateServiceLauncher";
        /// <summary>
        /// Environment and topology attribute paths read through the root device's
        /// ExtraDataParametersManager or ParametersManager.
        /// </summary>
        private const string CurrentoperationLabel = "MDL#Environment|CFG#DTMStatusBar|PRM#CurrentOperation_Area|ATB#label.Text";
        private const string VGPPath = "MDL#Topology|CFG#System_Current|CFG#Drive_Current|PRM#Drive_Identification|ATB#Drive_VGP";
        private const string OperateTimeStamp = "MDL#Environment|CFG#States|CFG#ApplicativeStates|PRM#OperateSettingPanelTimeStamp|ATB#value";
        private const string DOWNGRADEDCOMPATH = "MDL#Environment|CFG#States|CFG#AdditionnalStates|CFG#CommunicationMode|PRM#DowngradedCom|ATB#value";
        private const string DOWNGRADEDMODEPATH = "MDL#Environment|CFG#States|CFG#AdditionnalStates|CFG#CommunicationMode|PRM#DowngradedMode|ATB#value";
        private const string FirmwareVersionPath = "MDL#Topology|CFG#System_Current|CFG#Drive_Current|PRM#Drive_Identification|ATB#Drive_Firmware Version";
        private const string COMPATIBILITYMODEPATH = "MDL#Environment|CFG#States|CFG#AdditionnalStates|CFG#CommunicationMode|PRM#CompatibilityMode|ATB#value";
        private const string CurrentUCPath = "MDL#Environment|CFG#States|CFG#ApplicativeStates|ATB#CurrentUC";
        private const ushort FileHeaderLenght = 12;
        private const string currentContainer = "MDL#Environment|CFG#States|CFG#ApplicativeStates|PRM#FdtToolIdentification|ATB#Name";
        private const string PresetGroupName = "PresetParameterGroup";
        private const string FUNCTION_BRICK_PATH = "#FunctionModule#FunctionModule.DD.UserFunctions";
        private const string SafetyScreenNavigationAttributePath = "MDL#Environment|CFG#States|CFG#ApplicativeStates|PRM#SafetyScreenNavigationUC|ATB#value";
        private const string FdtToolIdentificationPath = "MDL#Environment|CFG#States|CFG#ApplicativeStates|PRM#FdtToolIdentification|ATB#Name";
        private const string CheckDeviceStatusServiceId = "CheckDeviceStatusService";
        private const string IoProfileVisited = "MDL#Environment|CFG#States|CFG#ApplicativeStates|ATB#IsIoProfileVisited";
        /// <summary>
        /// Compared with the third segment of Security/... file paths in LoadFromDevice to route
        /// those files to the Profinet security policy encoders.
        /// </summary>
        private const string O1CTValueforProfinetV1 = "PNT";
        private const string O1CTValueforProfinetV2 = "PNT2";
        /// <summary>
        /// Name of the parameter group that EndExecute post-uploads when a communication card was
        /// detected, provided the model defines that group.
        /// </summary>
        private const string DpacSupportedParameters = "DpacSupportedParameters";

        #endregion

        #region Protected fields

        /// <summary>
        /// Read from the DeviceRecoveryMode attribute in BeforeExecute; when true, DoExecute
        /// returns [true] and EndExecute returns at once.
        /// </summary>
        private bool _isDtrModeEnabled;
        private XmlElement onProgressElement;
        /// <summary>
        /// Built once per instance in BeforeExecute and reused by every NotifyProgress call; the
        /// title and percent attributes are overwritten in place.
        /// </summary>
        private XmlDocument progressDocument;

        private readonly IDeviceBrick systemDeviceBrick;
        private IModel deviceParameterModel;
        private IAttribute currentUCAttribute;
        private StringAttribute currentOperationLabelAttribute;
        private StringAttribute operateTimeStampAttribute;
        private readonly IProtocolsManagerPort? protocolsManager;
        /// <summary>
        /// Encoder name to file version, taken from the model's supported file details; a decoded
        /// file is loaded only when its encoder name is a key here, and the value is passed to
        /// SetFileContent as the version.
        /// </summary>
        private Dictionary<string, string> dictionaryOfFileNamesAndTheirVersion;
        private readonly LanratraParametersManagerPort? lanratraParametersManagerPort;
        private readonly IDeviceBrick deviceBrick;
        private ProtectionOptions transferRights;
        private ProtectionManager protectionManager;
        private List<string> confCommonFiles;
        /// <summary>
        /// Fixed order in which GetConfCustomSignature concatenates file ids and CRCs; reordering
        /// it changes the resulting signature bytes.
        /// </summary>
        private List<string> confFilesInOrderOfValRank;
        private List<string> commonFiles;
        private IAttribute continueLockedMode;
        /// <summary>
        /// Files of the decoded package keyed by normalized path, such as
        /// Modules/Conf/1/ADV/IPCL/Config.eth; rebuilt by DecodeThePckAndCompatibilityFiles on each
        /// upload.
        /// </summary>
        private Dictionary<string, byte[]> dictionaryOfFileNameAndData;
        /// <summary>
        /// Zip entries of ConfPackage.cfg keyed by file name with folders stripped; filled by
        /// UnZipTheConfPackageFile and then read by DecodeThePckAndCompatibilityFiles.
        /// </summary>
        private Dictionary<string, byte[]> dictionaryOfUploadedFilesAndData;
        /// <summary>
        /// Number of supported files, used as the progress total both by the transfer-progress
        /// thread and by the final 100 percent notification.
        /// </summary>
        private uint dictionaryOfFileNamesAndTheirVersionCount;
        /// <summary>
        /// Loop guard for the NotifyUploadProgressStatus thread: set false before a file transfer
        /// and true after it, which ends the thread's loop.
        /// </summary>
        private bool uploadFileExecutionCompleted;
        /// <summary>
        /// Set while a Conf.pck path is being copied, so that an exception thrown there makes
        /// GetMoreInformationMessage use the file-path error text.
        /// </summary>
        private bool failedReadingFilePath;
        /// <summary>
        /// Reset to true by DoExecute and set false by LoadFromDevice when the upload is skipped or
        /// aborted; EndExecute then skips counter saving, post-upload reads and IP checks.
        /// </summary>
        private bool IsRefreshExecuted = true;
        /// <summary>
        /// Cleared when the user declines the safety warning; after that, safety files in the
        /// package get no encoder and are not loaded.
        /// </summary>
        private bool continueWithSafetyTransfer = true;
        private EthernetInfo projectEthernetInfo;
        private EthernetInfo deviceEthernetInfo;
        private EthernetInfo deviceOptionEthernetInfo;
        /// <summary>
        /// Last percentage sent by NotifyProgress; an event is raised only when a new value differs
        /// from it.
        /// </summary>
        private ushort progressValue;
        /// <summary>
        /// Hyphenated hex text (BitConverter.ToString) of the embedded and option Config.sig files,
        /// saved by EndExecute when the drive signatures match.
        /// </summary>
        private string ethernetSignature;
        private string optEthernetSignature;
        private DeviceConfigStateParameters configStateParam;
        /// <summary>
        /// Drive signature read at the start of DoExecute and again in EndExecute; only equal
        /// values let EndExecute save the configuration counters.
        /// </summary>
        private string driveSignatureBefore;
        private string driveSignatureAfter;
        /// <summary>
        /// Set true once the package was decoded and cleared by any exception during loading; it
        /// gates the success message and most of EndExecute.
        /// </summary>
        private bool m_UploadSuccessed;
        /// <summary>FDT Identification Id</summary>
        private IAttribute? fdtIdentification;
        private FunctionsManagerBrick functionManager;
        private IAttribute apmLockEnabledAttribute;
        private IAttribute simModeEnabledAttribute;
        /// <summary>
        /// Value attribute of the RAM CNFS parameter captured in BeforeExecute; EndExecute compares
        /// its string with the CNFS value after the upload.
        /// </summary>
        private IAttribute cnfsValueBeforeExecute;
        private readonly CommunicationHelper _communicationHelper;
        /// <summary>
        /// True when the RAM O1CT value is "ADV"; it selects option rather than embedded Ethernet
        /// handling in IP checks, validation and post-upload reads.
        /// </summary>
        private bool communicationCardExists;
        private string continueInLockmodePath = "MDL#Environment|CFG#ProtectionStates|PRM#ContinueInLockMode|ATB#value";

        /// <summary>
        /// Safety flags set in LoadFromDevice and packed into the safety screen navigation
        /// attribute by SetSafetyScreenNavigationAttribute; this class does not reset them between
        /// executions.
        /// </summary>
        private bool isSafetyModulePresent;
        private bool _driveHasSafety;
        private bool _dtmHasSafety;
        private bool _overwriteSafety;
        private const string O3CTParamterPath = "MDL#Topology|CFG#System_Current|CFG#Drive_Current|PRM#Drive_Identification|ATB#Drive_O3CT";
        /// <summary>
        /// O1CT value read at the start of each file transfer; the progress thread chooses its
        /// divisor from it and sends nothing while it is empty.
        /// </summary>
        private string o1ctValue = string.Empty;

        #endregion Protected fields

        #region CTOR

        /// <summary>Initializes a new instance of the <see cref="UploadDriveV1" /> class.</summary>
        /// <param name="serviceOwner">The service owner.</param>
        public UploadDriveV1(IDeviceBrick serviceOwner) : base(UploadDeviceServiceId, serviceOwner)
        {
            // With a null owner every field set here stays null, and later phases reach members of
            // these fields without further checks.
            if (serviceOwner != null)
            {
                deviceBrick = serviceOwner;
                // Root of the device tree; environment attributes such as status-bar text, use
                // case and protection states are read from the root, not from the owning device.
                systemDeviceBrick = GetRootDevice(deviceBrick);
                lanratraParametersManagerPort = deviceBrick.ParametersManager as LanratraParametersManagerPort;
                protocolsManager = serviceOwner.ProtocolsManager;
                // Protection helper bound to the owning device; DoExecute uses it to read
                // protection state, stored passwords and to lock or unlock the drive.
                protectionManager = new ProtectionManager(deviceBrick as DeviceBrick);
                transferRights = new ProtectionOptions();
                _communicationHelper = new CommunicationHelper(deviceBrick);
            }
        }

        /// <summary>
        /// Climbs ParentDevice links from the given device and returns the first one whose parent
        /// is null or is itself, so a device without a parent is returned unchanged.
        /// </summary>
        protected IDeviceBrick GetRootDevice(IDeviceBrick rootDeviceBrick)
        {
            IDeviceBrick Device = rootDeviceBrick;

            while (Device.ParentDevice != null && Device.ParentDevice != Device)
            {
                Device = Device.ParentDevice;
            }
            return Device;

        }

        #endregion

        /// <summary>
        /// Executed before the service first execution.
        /// </summary>
        /// <returns>Returns if the service can be executed.</returns>
        public override bool BeforeExecute()
        {
            if (systemDeviceBrick is not null)
            {
                // Device recovery mode is read first because the early return below skips all
                // other preparation.
                _isDtrModeEnabled = systemDeviceBrick.ExtraDataParametersManager.GetAttribute("MDL#Environment|CFG#ApplicativeStates|ATB#DeviceRecoveryMode").AsBoolean();
            }
            if (_isDtrModeEnabled)
            {
                return true;
            }
            // Resets the IoProfileVisited state to false at the start of every upload; a missing
            // attribute is skipped through the null-conditional calls.
            IAttribute? isIoProfileVisitedAttribute = systemDeviceBrick?.ExtraDataParametersManager?.GetAttribute(IoProfileVisited);
            isIoProfileVisitedAttribute?.ChangeFrom(this, false);

            // Creates <OnProgress title="" percent=""/> only on the first execution;
            // NotifyProgress later writes the attribute values into this element.
            if (progressDocument == null)
            {
                progressDocument = new XmlDocument();
                onProgressElement = progressDocument.CreateElement("OnProgress");
                progressDocument.AppendChild(onProgressElement);

                XmlAttribute titleAttribute = progressDocument.CreateAttribute(TitleAttributeName);
                onProgressElement.Attributes.Append(titleAttribute);

                XmlAttribute percentAttribute = progressDocument.CreateAttribute(PercentAttributeName);
                onProgressElement.Attributes.Append(percentAttribute);
            }

            // Runs only while the supported file list is still null, so the file details, the CNFS
            // attribute and the call to DisableConsistency happen on the first execution only.
            if (lanratraParametersManagerPort != null && dictionaryOfFileNamesAndTheirVersion == null)
            {
                deviceParameterModel = lanratraParametersManagerPort.GetModel("DeviceParameters")!;

                if (deviceParameterModel != null)
                {
                    dictionaryOfFileNamesAndTheirVersion = deviceParameterModel.GetSupportedFileDetails();
                    IConfiguration? ramConfig = deviceParameterModel.GetConfiguration("RAM");
                    if (ramConfig != null)
                    {
                        IParameter? cnfsParameter = ramConfig.GetParameter("CNFS");
                        if (cnfsParameter != null)
                        {
                            cnfsValueBeforeExecute = cnfsParameter.GetAttribute("Value");
                        }
                    }
                }
                // Model consistency stays disabled while files are loaded; EndExecute calls
                // EnableConsistency on every execution that was not in recovery mode.
                lanratraParametersManagerPort.DisableConsistency();
            }

            if (systemDeviceBrick != null && systemDeviceBrick.ExtraDataParametersManager != null)
            {
                fdtIdentification = systemDeviceBrick.ExtraDataParametersManager.GetAttribute(FdtToolIdentificationPath);
                // The functions manager is looked up by the kernel domain id plus a fixed brick
                // path and is later used for message and complex dialog boxes.
                functionManager = kernel.ElementsProvider.GetElement<FunctionsManagerBrick>(kernel.DomainId + FUNCTION_BRICK_PATH)!;
                currentUCAttribute = systemDeviceBrick.ExtraDataParametersManager.GetElement(CurrentUCPath) as IAttribute;
                currentOperationLabelAttribute = systemDeviceBrick.ExtraDataParametersManager.GetAttribute(CurrentoperationLabel) as StringAttribute;
                operateTimeStampAttribute = systemDeviceBrick.ExtraDataParametersManager.GetAttribute(OperateTimeStamp) as StringAttribute;
                // Shows the uploading text in the status bar; EndExecute replaces it with the
                // device-status text and finally clears it.
                currentOperationLabelAttribute?.ChangeFromString(this, Properties.Resources.UploadingParameters);
            }

            // Connects only when a protocol is active; EndExecute disconnects under the same test.
            if (protocolsManager != null && protocolsManager.GetActiveProtocol() is not null)
            {
                protocolsManager.Connect();
            }

            // An O1CT value of "ADV" marks a communication card; any other value clears the flag,
            // while a missing parameter or attribute leaves the earlier value in place.
            if (deviceParameterModel != null)
            {
                IConfiguration? ramConfiguration = deviceParameterModel.GetConfiguration("RAM");
                if (ramConfiguration != null)
                {
                    IParameter? o1ctParameter = ramConfiguration.GetParameter("O1CT");
                    if (o1ctParameter != null)
                    {
                        IExtendedAttribute? o1ctAttribute = o1ctParameter.GetAttribute("Value");
                        if (o1ctAttribute != null)
                        {
                            if (o1ctAttribute.AsString() == "ADV")
                            {
                                communicationCardExists = true;
                            }
                            else
                            {
                                communicationCardExists = false;
                            }
                        }
                    }
                }
            }

            // Must come after communicationCardExists is set, because that flag decides whether
            // embedded or option Ethernet settings are read from the project.
            CheckIPRelatedInfoBeforeUpload();

            // File names with the .cfg extension; GetFileIdAndCRC appends .cfg to a name before
            // checking it against this list to choose the Custom/ConfCmn/ folder.
            confCommonFiles = new List<string>
            {
                "CfgCommonNotFactVar.cfg",
                "CfgCommonPrm.cfg",
                "CfgParametersProtectionVar.cfg",
                "CfgHmiConfigurationsNameVar.cfg",
                "CfgBaseNotFactVar.cfg"
            };

            // Names without extension, concatenated in this order by GetConfCustomSignature.
            confFilesInOrderOfValRank = new List<string>
            {
                "CfgCheckCompatNotFactVar",
                "CfgBaseNotFactVar",
                "CfgCommonNotFactVar",
                "CfgCommonPrm",
                "CfgConfigurationPrm",
                "CfgMotorPrm",
                "CfgMotorWithRglConfPrm",
                "CfgConfWithRglMotorPrm",
                "CfgProductCommPrm",
                "CfgNetPrm",
                "CfgParametersProtectionVar",
                "CfgHmiParamUserMenuCustomVar",
                "CfgHmiConfigurationsNameVar",
                "CfgHmiPresenceTokenMenuVar",
                "CfgHmiLastModifiedParamVar",
                "CfgFBUserPrgPrm"
            };

            // Names written with only their id and CRC in both signature builders.
            commonFiles = new List<string>
            {
                "CfgBaseNotFactVar"
            };

            // Cleared on each execution so that counters saved in EndExecute never carry
            // signatures from an earlier upload when the package has no Config.sig.
            ethernetSignature = string.Empty;
            optEthernetSignature = string.Empty;

            // Fetched once and kept; EndExecute saves Ethernet signatures into it and
            // CheckIPRelatedInfoAfterUpload resets it when IP settings differ.
            if (configStateParam == null && deviceParameterModel != null)
            {
                configStateParam = deviceParameterModel.GetConfiguration("DeviceConfigStateManagement").GetParameter("DeviceConfigStatePrm") as DeviceConfigStateParameters;
            }

            // Sub-device dependency rules are disabled for the whole upload and enabled again at
            // the end of EndExecute.
            ExecuteDisableEnableConsistencyForSubModules("DisableDependency");

            // Returns false without consulting the base class when the supported file list could
            // not be read, because LoadFromDevice depends on it.
            return dictionaryOfFileNamesAndTheirVersion != null && base.BeforeExecute();
        }

        /// <summary>
        /// Disable Consistency For Sub devices
        /// </summary>
        /// <param name="useCaseToExecute">useCaseToExecute</param>
        private void ExecuteDisableEnableConsistencyForSubModules(string useCaseToExecute)
        {
            // Sends the use-case string to every sub device that exposes the
            // DisableEnableDependencyRules service; devices without it are skipped and no result
            // is read.
            if (deviceBrick != null && deviceBrick.SubDevices != null && deviceBrick.SubDevices.Count > 0)
            {
                foreach (IDeviceBrick subDevice in deviceBrick.SubDevices.Values)
                {
                    if (subDevice.SynchronousServiceExists("DisableEnableDependencyRules"))
                    {
                        subDevice.ExecuteSynchronousDeviceService("DisableEnableDependencyRules", [useCaseToExecute]);
                    }
                }
            }
        }

        /// <summary>
        /// Runs after DoExecute; most post-upload work is gated by m_UploadSuccessed and
        /// IsRefreshExecuted, while the device-status check, disconnect and cleanup always run.
        /// </summary>
        public override void EndExecute()
        {
            if (_isDtrModeEnabled)
            {
                return;
            }

            // Defaults to "1" when the configuration state parameter is missing; the value "1"
            // blocks the custom-configuration copy below.
            string confPackageState = "1";
            // UploadInProgress is raised for the duration of EndExecute and lowered again just
            // before the sub-device rules are re-enabled.
            IAttribute? UploadInProgressAttribute = systemDeviceBrick.ExtraDataParametersManager.GetAttribute("MDL#Environment|CFG#States|CFG#ApplicativeStates|ATB#UploadInProgress");
            UploadInProgressAttribute?.ChangeFrom(this, true);

            #region Update Param Counters

            // Re-enables the consistency disabled in BeforeExecute before any post-upload updates
            // are made to the model.
            lanratraParametersManagerPort?.EnableConsistency();

            bool signaturesMatched = false;
            if (m_UploadSuccessed)
            {
                // A matching signature before and after the upload is the only condition under
                // which counters and Ethernet signatures are saved below.
                driveSignatureAfter = DeviceConfigStateCounterUtility.GetSignatureFromDrive(deviceBrick);
                if (driveSignatureAfter.Equals(driveSignatureBefore))
                {
                    signaturesMatched = true;
                }

                DeviceConfigStateParameters? deviceConfigState = deviceParameterModel?.GetConfiguration("DeviceConfigStateManagement")?.GetParameter("DeviceConfigStatePrm") as DeviceConfigStateParameters;
                if (deviceConfigState != null)
                {
                    // MultiConfState is used as a string; any value other than "1" allows the CNFS
                    // copy step below.
                    confPackageState = deviceConfigState.MultiConfState.ToString();
                }

                IConfiguration? configuration = deviceParameterModel?.GetConfiguration("RAM");
                if (configuration != null)
                {
                    IParameter? cnfsParameter = configuration.GetParameter("CNFS");
                    if (cnfsParameter != null)
                    {
                        IAttribute? cnfsValueParameter = cnfsParameter.GetAttribute("Value");
                        if (cnfsValueParameter != null)
                        {
                            // The copy runs only when CNFS is non-empty, unchanged by the upload,
                            // neither CNF0 nor NO in any case, and the package state is not "1";
                            // for example, CNF2 before and after with state "2" copies the
                            // CusConf2Value configuration over the RAM configuration.
                            string initialCnfsValueToString = cnfsValueBeforeExecute.AsString();
                            string afterUploadCnfs = cnfsValueParameter.AsString();
                            if (!string.IsNullOrEmpty(initialCnfsValueToString) && !string.IsNullOrEmpty(afterUploadCnfs))
                            {
                                if (initialCnfsValueToString == afterUploadCnfs)
                                {
                                    if (!afterUploadCnfs.Equals("CNF0", StringComparison.InvariantCultureIgnoreCase)
                                        && !afterUploadCnfs.Equals("NO", StringComparison.InvariantCultureIgnoreCase)
                                        && confPackageState != "1")
                                    {

                                        string cusConfigParamAttribute = GetCusConfigurationValue(afterUploadCnfs);
                                        if (!string.IsNullOrEmpty(cusConfigParamAttribute))
                                        {
                                            lanratraParametersManagerPort?.CopyConfiguration(cusConfigParamAttribute, "Value", configuration, configuration);
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
            }

            // Skipped when LoadFromDevice did not refresh (equal data or user abort) or the upload
            // failed, so neither counters nor IP settings are touched in those cases.
            if (IsRefreshExecuted && m_UploadSuccessed)
            {
                if (deviceBrick != null)
                {
                    if (signaturesMatched)
                    {
                        // Counters and both Ethernet signatures are saved together, only when the
                        // drive signature did not change during the upload.
                        DeviceConfigStateCounterUtility.UpdateDeviceConfigCounters(deviceBrick, DeviceConfigStateCounterUtility.StateOperation.Save);
                        DeviceConfigStateCounterUtility.UpdateEthernetSignature(configStateParam, ethernetSignature, DeviceConfigStateCounterUtility.StateOperation.Save);
                        DeviceConfigStateCounterUtility.UpdateOptionEthernetSignature(configStateParam, optEthernetSignature, DeviceConfigStateCounterUtility.StateOperation.Save);
                    }

                    // Reads back the parameters listed in the update group; the option group is
                    // added only with a communication card and only if the model defines it.
                    ReadParamsUtility readParams = new ReadParamsUtility();
                    readParams.PostUpload(deviceBrick, PARAMETER_VALUES_TO_UPDATE_FROM_DRIVE_GROUP, string.Empty);
                    if (communicationCardExists)
                    {
                        IGroup dpacSupportedParametersGroup = deviceParameterModel?.GetGroup(DpacSupportedParameters)!;
                        if (dpacSupportedParametersGroup is not null)
                        {
                            readParams.PostUpload(deviceBrick, DpacSupportedParameters, string.Empty);
                        }
                    }
                }
                // Compares IP settings captured before the upload with the device's settings and
                // writes the device values into the model.
                CheckIPRelatedInfoAfterUpload();
            }
            #endregion

            currentOperationLabelAttribute?.ChangeFromString(this, Properties.Resources.CHECKING_DEVICE_STATUS);

            if (deviceBrick != null && deviceBrick.SynchronousServiceExists(CheckDeviceStatusServiceId))
            {
                // The status array is used only when it has at least four items: [0] APM family,
                // [1] APM element type flags, [2] device status and [3] a code string.
                object[] deviceStatus = deviceBrick.ExecuteSynchronousDeviceService(CheckDeviceStatusServiceId);

                if (deviceStatus != null && deviceStatus.Length > 3)
                {
                    // TryParse leaves 0 when an item is not a number, and the enum test below then
                    // decides whether state updates happen at all.
                    int.TryParse(deviceStatus[0].ToString(), out int apmFamilyValue);
                    int.TryParse(deviceStatus[1].ToString(), out int apmElementType);
                    string ucn = deviceStatus[3].ToString();
                    apmLockEnabledAttribute = systemDeviceBrick.ExtraDataParametersManager.GetAttribute("MDL#Environment|CFG#States|CFG#ApplicativeStates|ATB#APMLockEnabled");
                    simModeEnabledAttribute = systemDeviceBrick.ExtraDataParametersManager.GetAttribute("MDL#Environment|CFG#States|CFG#ApplicativeStates|ATB#SimulationModeActive");

                    // The later assignments override earlier ones: the Normal branch sets lock
                    // true, the next if/else sets lock again, and a TST2 or TST3 code finally
                    // forces simulation on and lock off.
                    if (Enum.IsDefined(typeof(APMFamily), apmFamilyValue))
                    {
                        if (deviceStatus[2].Equals(DeviceStatusDrive.Normal))
                        {
                            simModeEnabledAttribute?.ChangeFrom(null, false);
                            apmLockEnabledAttribute?.ChangeFrom(null, true);
                        }

                        // The bit test is true exactly when every bit of DrvShadow is already set
                        // in apmElementType, since OR-ing those bits in then leaves the value
                        // unchanged.
                        if (deviceStatus[2].Equals(DeviceStatusDrive.DanCommunication) || (apmElementType == (apmElementType | (int)RATCHElementAPMDeviceStatus.DrvShadow)))
                        {
                            apmLockEnabledAttribute?.ChangeFrom(null, true);
                        }
                        else
                        {
                            apmLockEnabledAttribute?.ChangeFrom(null, false);
                        }

                        // Case-insensitive match on the code string; a match switches simulation
                        // mode on and the APM lock off, whatever the status checks above set.
                        if (ucn.Equals("TST2", StringComparison.InvariantCultureIgnoreCase) || ucn.Equals("TST3", StringComparison.InvariantCultureIgnoreCase))
                        {
                            simModeEnabledAttribute?.ChangeFrom(null, true);
                            apmLockEnabledAttribute?.ChangeFrom(null, false);
                        }
                    }
                }
            }

            currentOperationLabelAttribute?.ChangeFromString(this, string.Empty);

            // Mirrors the connect done in BeforeExecute under the same active-protocol condition.
            if (protocolsManager != null && protocolsManager.GetActiveProtocol() is not null)
            {
                protocolsManager.Disconnect();
            }

            UploadInProgressAttribute?.ChangeFrom(this, false);

            // Restores the sub-device dependency rules disabled in BeforeExecute; the base class
            // EndExecute runs last.
            ExecuteDisableEnableConsistencyForSubModules("EnableDependency");
            base.EndExecute();
        }
        #region Protected Methods

        /// <summary>
        /// Maps CNF0 to CNF3 to the name of the matching CusConf parameter; the switch is
        /// case-sensitive, so any other text, including lowercase forms, yields an empty string and
        /// EndExecute then copies nothing.
        /// </summary>
        private string GetCusConfigurationValue(string cnfsValue)
        {
            string cusConfigParam = string.Empty;
            string CUS_CONF_0_Value = "CusConf0Value";
            string CUS_CONF_1_Value = "CusConf1Value";
            string CUS_CONF_2_Value = "CusConf2Value";
            string CUS_CONF_3_Value = "CusConf3Value";

            switch (cnfsValue)
            {
                case "CNF0":
                    cusConfigParam = CUS_CONF_0_Value;
                    break;
                case "CNF1":
                    cusConfigParam = CUS_CONF_1_Value;
                    break;
                case "CNF2":
                    cusConfigParam = CUS_CONF_2_Value;
                    break;
                case "CNF3":
                    cusConfigParam = CUS_CONF_3_Value;
                    break;
                default:
                    break;
            }
            return cusConfigParam;
        }

        /// <summary>
        /// Protections the unlock.
        /// </summary>
        /// <param name="device">The device.</param>
        /// <param name="currentAction">The current action.</param>
        /// <returns></returns>
        protected object[] ProtectionUnlock(IDeviceBrick device, int currentAction)
        {
            // Returns null when the device has no ProtectionUnlock service; DoExecute treats null
            // like a too-short result and reports that the drive cannot be unlocked.
            object[]? result = null;

            if (device.SynchronousServiceExists("ProtectionUnlock"))
            {
                result = device.ExecuteSynchronousDeviceService("ProtectionUnlock", [currentAction]);
            }

            return result;
        }

        /// <summary>
        /// Protections the relock.
        /// </summary>
        /// <param name="device">The device.</param>
        /// <param name="userPassword">The user password.</param>
        protected void ProtectionRelock(IDeviceBrick device, SecureString userPassword)
        {
            // Passes the password to the device's ProtectionRelock service and does nothing when
            // the device does not offer that service.
            if (device.SynchronousServiceExists("ProtectionRelock"))
            {
                device.ExecuteSynchronousDeviceService("ProtectionRelock", [userPassword]);
            }
        }

        /// <summary>
        /// DowngradedCom
        /// </summary>
        /// <returns>ShowCompatibilityMsg</returns>
        private bool DowngradedCom()
        {
            // False when the root device is missing or the DowngradedCom attribute is absent;
            // otherwise the attribute's boolean value.
            bool ShowCompatibilityMsg = false;
            if (systemDeviceBrick != null)
            {
                if (systemDeviceBrick.ExtraDataParametersManager.GetElement(DOWNGRADEDCOMPATH) as IAttribute is IAttribute parameter)
                {
                    return parameter.AsBoolean();
                }
            }

            return ShowCompatibilityMsg;
        }

        /// <summary>
        /// DowngradedMode
        /// </summary>
        /// <returns>downgradedMode</returns>
        private string DowngradedMode()
        {
            // Empty string when the root device or the DowngradedMode attribute is missing.
            string downgradedMode = string.Empty;
            if (systemDeviceBrick != null)
            {
                if (systemDeviceBrick.ExtraDataParametersManager.GetElement(DOWNGRADEDMODEPATH) as IAttribute is IAttribute parameter)
                {
                    downgradedMode = parameter.AsString();
                }
            }

            return downgradedMode;
        }

        /// <summary>
        /// CompatibilityMode
        /// </summary>
        /// <returns>compatibilityMode</returns>
        private string CompatibilityMode()
        {
            // Empty string when the root device or the CompatibilityMode attribute is missing;
            // empty never matches any of the mode constants.
            string compatibilityMode = string.Empty;
            if (systemDeviceBrick != null)
            {
                if (systemDeviceBrick.ExtraDataParametersManager.GetElement(COMPATIBILITYMODEPATH) as IAttribute is IAttribute parameter)
                {
                    return parameter.AsString();
                }
                else
                {
                    return string.Empty;
                }
            }

            return compatibilityMode;
        }

        private void SetSafetyScreenNavigationAttribute(bool driveSafetyPresent, bool dtmSafetyPresent, bool showOverwrite)
        {
            // Bit 0 holds drive safety, bit 1 DTM safety and bit 2 overwrite; GetIntFromBitArray
            // treats bit 0 as the most significant, so drive, DTM and overwrite weigh 4, 2 and 1,
            // e.g. true,true,false gives 6.
            BitArray ba = new BitArray(3) { [0] = driveSafetyPresent, [1] = dtmSafetyPresent, [2] = showOverwrite };
            int navigationAttribute = GetIntFromBitArray(ba);
            IAttribute? safetyScreenNavigationAttribute = systemDeviceBrick.ExtraDataParametersManager.GetElement(SafetyScreenNavigationAttributePath) as IAttribute;
            // A missing navigation attribute is skipped; otherwise the packed integer is written
            // with this service as the change source.
            safetyScreenNavigationAttribute?.ChangeFrom(this, navigationAttribute);
        }

        /// <summary>
        /// Writes the bits as decimal digits with index 0 first, parses that text as an int, then
        /// peels digits off from the right with doubling weights; true,false,true becomes "101",
        /// then 1*1+0*2+1*4 = 5.
        /// </summary>
        private int GetIntFromBitArray(BitArray bitArray)
        {
            int value = 0;
            int bitWeight = 1;
            StringBuilder stringValue = new StringBuilder();
            stringValue.Append(string.Empty);

            for (int i = 0; i < bitArray.Length; i++)
            {
                stringValue.Append((Convert.ToInt16(bitArray[i])).ToString());
            }
            // An all-false array parses to 0 and the loop below never runs; more than ten bits
            // with the first one set would overflow int.Parse.
            int binaryDigits = int.Parse(stringValue.ToString());
            while (binaryDigits > 0)
            {
                int lastDigit = binaryDigits % 10;
                value = (value + lastDigit * bitWeight);
                binaryDigits = binaryDigits / 10;
                bitWeight = bitWeight * 2;
            }
            return value;
        }

        /// <summary>
        /// Upload safetydisplay parameters
        /// </summary>
        private void UploadSafetyDisplayParameters()
        {
            // Runs the safety display update service on each sub device that provides it, before
            // upload validation starts.
            if (deviceBrick != null && deviceBrick.SubDevices != null && deviceBrick.SubDevices.Count > 0)
            {
                foreach (IDeviceBrick subDevice in deviceBrick.SubDevices.Values)
                {
                    if (subDevice.SynchronousServiceExists(SafetyDisplayUpdateServiceLauncher))
                    {
                        subDevice.ExecuteSynchronousDeviceService(SafetyDisplayUpdateServiceLauncher);
                    }
                }
            }
        }

        /// <summary>
        /// Update passwords in safetydisplay model
        /// </summary>
        private void UpdatePasswordinSafetyModel()
        {
            if (deviceBrick != null && deviceBrick.SubDevices != null && deviceBrick.SubDevices.Count > 0)
            {
                foreach (IDeviceBrick subDevice in deviceBrick.SubDevices.Values)
                {
                    // The password service is executed only when its Init call succeeds and is
                    // ended right after, with "UploadFromDrive" as the operation.
                    if (subDevice.SynchronousServiceExists("SafetyPasswordManagerService") && subDevice.InitSynchronousDeviceService("SafetyPasswordManagerService"))
                    {
                        subDevice.ExecuteSynchronousDeviceService("SafetyPasswordManagerService", ["UploadFromDrive"]);
                        subDevice.EndSynchronousDeviceService("SafetyPasswordManagerService");
                    }
                }
            }
        }

        /// <summary>
        /// Loads from device.
        /// </summary>
        /// <returns></returns>
        private bool LoadFromDevice()
        {
            // Resets the success flag and sets progress to 1 so that the next notification,
            // whatever its percentage, differs from it and is sent.
            m_UploadSuccessed = false;
            progressValue = 1;
            UploadSafetyDisplayParameters();
            bool userAborted;
            // ValidateUpload reports through its out flag whether the user cancelled the Ethernet
            // change confirmation.
            bool valuesSame = ValidateUpload(out userAborted);
            // When validation is neither aborted nor positive, the equal-data message is shown and
            // the method returns true without loading anything, with IsRefreshExecuted cleared.
            if (!userAborted && !valuesSame)
            {
                SystemDeviceBrick? sysDevMed = systemDeviceBrick as SystemDeviceBrick;
                if (sysDevMed != null && !sysDevMed.IsPS3FDT())
                {
                    // The same message goes to a modal dialog or, when the FDT tool name contains
                    // the marker string tested here, to the services manager as an Information
                    // notice.
                    if (!fdtIdentification.AsString().Contains("Unity"))
                    {
                        MsgConf msgConf = new MsgConf(MsgIco.Information, MsgStyle.ModalApplication, MsgBt.Ok, Properties.Resources.Message_Title_Upload_Status);
                        IList<string> msgList = [Properties.Resources.Message_Refresh_Warn_EqualData];
                        functionManager.DisplayMessageDialogBox(msgConf, msgList);
                    }
                    else
                    {
                        kernel.ServicesManager.NotifyError(ErrorLevel.Information, Properties.Resources.Message_Refresh_Warn_EqualData);
                    }
                }

                // Clearing this flag makes EndExecute skip counter saving, post-upload reads and
                // IP reconciliation.
                IsRefreshExecuted = false;
                return true;
            }

            if (userAborted)
            {
                IsRefreshExecuted = false;
                return false;
            }

            // Holds the step or package path being processed so that the error dialog can name
            // where an exception occurred.
            string failedArea = string.Empty;
            try
            {
                // The preset group is emptied before new files are loaded, so preset values from
                // an earlier upload do not remain.
                ClearPresetParameterGroup();

                // Get File details
                dictionaryOfFileNamesAndTheirVersionCount = (uint)dictionaryOfFileNamesAndTheirVersion.Count;

                // Set date and time to view model
                DateTime dateTime = DateTime.Now;
                // Stores the local time of the operation as text, for example "5 March 2024
                // 02:07:09 PM" with the format used here.
                operateTimeStampAttribute?.ChangeFrom(this, dateTime.ToString("d MMMM yyyy hh:mm:ss tt"));

                // Upload Conf Base file and also extract contents
                Stopwatch timeTracker = new Stopwatch();
                // The ConfPackage.cfg transfer is reported to the user through the progress thread
                // started inside UploadConfPackageFile.
                timeTracker.Start();
                byte[] confPackageFileData = UploadConfPackageFile("User:/Drive/Conf/ConfPackage.cfg");
                timeTracker.Stop();
                timeTracker.Reset();
                // A null or empty package leaves m_UploadSuccessed false; the loading step below
                // then depends on whatever decoded file dictionary is already present.
                if (confPackageFileData != null && confPackageFileData.Length != 0)
                {
                    timeTracker.Start();
                    failedArea = "ConfPackage.cfg";
                    // Unzipping must come first: it fills the zip-entry dictionary that
                    // DecodeThePckAndCompatibilityFiles reads.
                    UnZipTheConfPackageFile(confPackageFileData);
                    failedArea = "ConfPackage.cfg";
                    timeTracker.Stop();

                    timeTracker.Start();
                    failedArea = "DecodeThePckAndCompatibilityFiles";
                    DecodeThePckAndCompatibilityFiles();
                    failedArea = string.Empty;
                    timeTracker.Stop();
                    // Success is set once the package is decoded, before files are handed to the
                    // model; a later exception clears it again.
                    m_UploadSuccessed = true;
                }

                //Decode and Load the uploaded files.
                if (dictionaryOfFileNamesAndTheirVersion != null && dictionaryOfFileNameAndData != null)
                {
                    // Safety handling uses three facts: the O3CT module check, a non-empty DTM
                    // safety password attribute, and whether the package contains the safety
                    // configuration file.
                    isSafetyModulePresent = CheckIfSafetyModuleIsPresent();
                    _dtmHasSafety = CheckIfSafetyConfigurationIsPresent();
                    _driveHasSafety = dictionaryOfFileNameAndData.ContainsKey("Modules/Conf/C/SFTY/SftyConfig.cfg");

                    // The warning appears only when a safety module is present, the DTM holds
                    // safety configuration and the model supports the CfgSafetyConfigurationVar
                    // file.
                    if (isSafetyModulePresent && _dtmHasSafety)
                    {
                        if (dictionaryOfFileNamesAndTheirVersion.ContainsKey("CfgSafetyConfigurationVar"))
                        {
                            object[] retValues = functionManager.DisplayComplexDialogBoxNoBorder("SafetyLoadFromDeviceWarning");

                            // Any answer other than Ok stops safety files from being loaded; Ok
                            // allows overwriting, and when the drive has no safety file Ok also
                            // runs the safety password update. A result that is not a single value
                            // changes nothing.
                            if (retValues != null && retValues.Length == 1)
                            {
                                if (_driveHasSafety)
                                {
                                    if (!retValues[0].Equals(CommonDtmShared.CommonEnums.ModalResult.Ok))
                                    {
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
                                    if (!retValues[0].Equals(CommonDtmShared.CommonEnums.ModalResult.Ok))
                                    {
                                        _overwriteSafety = false;
                                        continueWithSafetyTransfer = false;
                                    }
                                    else
                                    {
                                        _overwriteSafety = true;
                                        UpdatePasswordinSafetyModel();
                                    }
                                }
                            }
                        }

                        // Publishes the three safety flags as one integer for safety screen
                        // navigation; the same call is repeated after the load block.
                        SetSafetyScreenNavigationAttribute(_driveHasSafety, _dtmHasSafety, _overwriteSafety);
                    }

                    // Each package file is mapped to an encoder name and type from its path; files
                    // left without an encoder name are not loaded.
                    foreach (KeyValuePair<string, byte[]> keyValuePair in dictionaryOfFileNameAndData)
                    {
                        // Both stay null unless a path rule below matches; a null encoder name
                        // means the file is skipped.
                        string encoderName = null;
                        string encoderType = null;
                        string temporaryFileName = keyValuePair.Key;
                        failedArea = temporaryFileName;
                        // The two top-level compatibility and preset files are identified by exact
                        // name and have fixed encoders.
                        if (temporaryFileName.Equals("PrdConfigPackCompat.cfg"))
                        {
                            encoderType = "PrdConfigPackCompat";
                            encoderName = "PrdConfigPackCompat";
                        }
                        else if (temporaryFileName.Equals("ConfPreset.ini"))
                        {
                            encoderType = "PresetDataFileEncoder";
                            encoderName = "PresetDataFileEncoder";
                        }
                        else
                        {
                            // Paths are split on '/'; for "Custom/Conf0/CfgMotorPrm.cfg" the
                            // pieces are Custom, Conf0 and CfgMotorPrm.cfg.
                            string[] fileSplit = temporaryFileName.Split('/');
                            if (fileSplit[0].Equals("Custom") || fileSplit[0].Equals("OEM"))
                            {
                                // A Custom or OEM path with exactly three pieces and "Conf" in its
                                // folder gives type "Custom/Conf0" and name "CfgMotorPrm", the
                                // file name up to its first dot.
                                if (fileSplit[1].Contains("Conf") && fileSplit.Length == 3)
                                {
                                    encoderType = fileSplit[0] + "/" + fileSplit[1];
                                    encoderName = fileSplit[2].Split('.')[0];
                                }
                            }

                            if (fileSplit[0].Equals("Modules"))
                            {
                                // For "Modules/Conf/1/ADV/IPCL/Config.eth" the pieces [2]="1",
                                // [3]="ADV" and [5]="Config.eth" select the embedded Ethernet
                                // encoder.
                                if (fileSplit.Length >= 6 && "1".Equals(fileSplit[2]) && "ADV".Equals(fileSplit[3]) && "Config.eth".Equals(fileSplit[5]))
                                {
                                    // The encoder name may later be replaced by EthernetEmbV2, but
                                    // the encoder type stays EthernetEmb.
                                    encoderName = encoderType = "EthernetEmb";
                                }
                                else if (fileSplit.Length >= 6 && "1".Equals(fileSplit[2]) && "ADV".Equals(fileSplit[3]) && "Config.sig".Equals(fileSplit[5]))
                                {
                                    // Capture the Ethernet Signature                      
                                    ethernetSignature = BitConverter.ToString(keyValuePair.Value);
                                }
                                else if (fileSplit.Length >= 6 && "A".Equals(fileSplit[2]) && "ADV".Equals(fileSplit[3]) && "Config.eth".Equals(fileSplit[5]))
                                {
                                    // Same layout as the embedded file but with "A" at index 2,
                                    // selecting the communication option encoder.
                                    encoderName = encoderType = "ComOption";
                                }
                                else if (fileSplit.Length >= 6 && "A".Equals(fileSplit[2]) && "ADV".Equals(fileSplit[3]) && "UAP0".Equals(fileSplit[4]) && "Config.sig".Equals(fileSplit[5]))
                                {
                                    // Capture the Options Ethernet Signature                      
                                    optEthernetSignature = BitConverter.ToString(keyValuePair.Value);
                                }
                                // Safety Screen Navigation update
                                if (continueWithSafetyTransfer)
                                {
                                    if (isSafetyModulePresent)
                                    {
                                        // Safety files under Modules/Conf/C/SFTY are loaded only
                                        // while safety transfer is still allowed and a safety
                                        // module is present.
                                        if (fileSplit.Length >= 5 && "C".Equals(fileSplit[2]) && "SFTY".Equals(fileSplit[3]) && "SftyCstm.cfg".Equals(fileSplit[4]))
                                        {
                                            encoderName = encoderType = "CfgSafetyCustomVar";
                                        }
                                        if (fileSplit.Length >= 5 && "C".Equals(fileSplit[2]) && "SFTY".Equals(fileSplit[3]) && "SftyConfig.cfg".Equals(fileSplit[4]))
                                        {
                                            encoderName = encoderType = "CfgSafetyConfigurationVar";
                                        }
                                    }
                                    // For the second safety module version only SftyCstm.cfg is
                                    // mapped, to the same custom safety encoder.
                                    if (CheckIfSafetyModuleV2IsPresent() && fileSplit.Length >= 5 && "C".Equals(fileSplit[2]) && "SFTY".Equals(fileSplit[3]) && "SftyCstm.cfg".Equals(fileSplit[4]))
                                    {
                                        encoderName = encoderType = "CfgSafetyCustomVar";
                                    }
                                }
                            }
                            else if (fileSplit.Length >= 5
                                    && fileSplit[0].Equals("Security")
                                    && fileSplit[1].Equals("1")
                                    && fileSplit[2].Equals("ADV"))
                            {
                                // Security/1/ADV/... files use the base security policy encoder.
                                encoderName = encoderType = "SecurityPolicyFileEncoder";
                            }
                            else if (fileSplit.Length >= 5
                                    && fileSplit[0].Equals("Security")
                                    && fileSplit[1].Equals("A")
                                    && fileSplit[2].Equals("ADV")
                                    && fileSplit[3].Equals("UAP0"))
                            {
                                if (!IsOptionModuleSupportsCAL())
                                {
                                    // Option security files are skipped entirely, not just left
                                    // without an encoder, when the option card does not report CAL
                                    // support.
                                    continue;
                                }
                                // This branch is tested before the general Security branch, so a
                                // Security/A/ADV/UAP0 path never reaches the Profinet test below.
                                encoderName = encoderType = "SecurityPolicyFileEncoderAdvEthOption";
                            }
                            else if (fileSplit.Length >= 5 && fileSplit[0].Equals("Security"))
                            {
                                // A security file whose third piece is PNT or PNT2 is meant for a
                                // Profinet board; the board version decides which encoder is used.
                                if (O1CTValueforProfinetV1.Equals(fileSplit[2]) || O1CTValueforProfinetV2.Equals(fileSplit[2]))
                                {
                                    ProfinetCompatibilityHandler profinetCompatibilityHandler = new ProfinetCompatibilityHandler(systemDeviceBrick);

                                    if (!IsOptionModuleSupportsCAL())
                                    {
                                        // As for the option card, files are skipped when CAL
                                        // support is not reported, before the board check.
                                        continue;
                                    }

                                    if ("C".Equals(fileSplit[1]) || "A".Equals(fileSplit[1]))
                                    {
                                        // Files under folder C or A go to the V2 encoder when the
                                        // compatibility handler reports a V2 board and otherwise
                                        // to the first Profinet encoder.
                                        if (profinetCompatibilityHandler?.IsProfinetV2BoardUsed() == true)
                                        {
                                            encoderName = encoderType = "SecurityPolicyFileEncoderForProfinetV2";
                                        }
                                        else
                                        {
                                            encoderName = encoderType = "SecurityPolicyFileEncoderForProfinet";
                                        }
                                    }
                                }
                            }

                        }

                        // Only encoders listed in the supported file details are loaded; the
                        // version passed below comes from the same dictionary.
                        if (encoderName != null && dictionaryOfFileNamesAndTheirVersion.ContainsKey(encoderName))
                        {
                            // Both branches apply the same rule: a VGP value of "0" on a drive
                            // that is not a shadow drive keeps EthernetEmb, and any other VGP
                            // value or a shadow drive selects EthernetEmbV2.
                            if (encoderName.Contains("EthernetEmbV2") || encoderName.Contains("EthernetEmb"))
                            {
                                IAttribute? vgpParameter = systemDeviceBrick.ParametersManager.GetAttribute(VGPPath);
                                // Without downgraded communication a missing VGP attribute leaves
                                // the encoder name unchanged.
                                if (!DowngradedCom())
                                {
                                    if (vgpParameter != null)
                                    {
                                        if (vgpParameter.AsString().Equals("0"))
                                        {
                                            // A null communication helper makes the comparison
                                            // false, so EthernetEmbV2 is chosen in that case.
                                            if (_communicationHelper?.IsShadowDrive() == false)
                                            {
                                                encoderName = "EthernetEmb";
                                            }
                                            else
                                            {
                                                encoderName = "EthernetEmbV2";
                                            }
                                        }
                                        else
                                        {
                                            encoderName = "EthernetEmbV2";
                                        }
                                    }
                                }
                                else if (vgpParameter.AsString().Equals("0"))
                                {
                                    if (_communicationHelper?.IsShadowDrive() == false)
                                    {
                                        encoderName = "EthernetEmb";
                                    }
                                    else
                                    {
                                        encoderName = "EthernetEmbV2";
                                    }
                                }
                                else
                                {
                                    encoderName = "EthernetEmbV2";
                                }
                            }
                            // The version lookup uses the possibly replaced name; if that name is
                            // not a key, the lookup throws and the catch below reports the file in
                            // failedArea.
                            bool status = deviceParameterModel.SetFileContent(encoderName, dictionaryOfFileNamesAndTheirVersion[encoderName], keyValuePair.Value, encoderType, currentUCAttribute?.AsString()!);
                            // Traces each load with its encoder, data length and the status
                            // returned by the model.
                            Trace.WriteLine("LANRATRA::LoadFromDevice()::SetFileContent()encoderName=" + encoderName + " keyValuePair.Value.Length=" + keyValuePair.Value.Length + " status=" + status);
                        }
                        failedArea = string.Empty;
                    }

                    // Passing the total as the current value makes NotifyProgress report 100
                    // percent.
                    NotifyProgress(Properties.Resources.UPLOADING_CONFIG_DATA, dictionaryOfFileNamesAndTheirVersionCount, dictionaryOfFileNamesAndTheirVersionCount);
                }
            }
            catch (Exception ex)
            {
                (deviceBrick as DeviceBrick)?.functionManager?.DisplayComplexDialogBoxNoBorder("ErrorMessageDialog", "Error2001", string.Empty, GetMoreInformationMessage(ex.StackTrace, failedArea));
                // After any exception the error dialog lists decoded files, the failed area and
                // the stack trace, and the cleared flag makes EndExecute skip its post-upload
                // steps.
                m_UploadSuccessed = false;
            }

            // Safety navigation restore 
            SetSafetyScreenNavigationAttribute(_driveHasSafety, _dtmHasSafety, _overwriteSafety);

            // The success message uses the same dialog or notification choice as the equal-data
            // message, but at Resume level for the notification.
            if (m_UploadSuccessed)
            {
                SystemDeviceBrick? sysDevMed = systemDeviceBrick as SystemDeviceBrick;
                if (sysDevMed != null && !sysDevMed.IsPS3FDT())
                {
                    if (!fdtIdentification.AsString().Contains("Unity"))
                    {
                        MsgConf msgConf = new MsgConf(MsgIco.Information, MsgStyle.ModalApplication, MsgBt.Ok, Properties.Resources.Message_Title_Upload_Status);
                        IList<string> msgList = [Properties.Resources.MESSAGE_UPLOAD_SUCCESSFULL];
                        functionManager.DisplayMessageDialogBox(msgConf, msgList);
                    }
                    else
                    {
                        kernel.ServicesManager.NotifyError(ErrorLevel.Resume, Properties.Resources.MESSAGE_UPLOAD_SUCCESSFULL);
                    }
                }
            }
            return m_UploadSuccessed;
        }

        /// <summary>
        /// Checks whether the option module supports CAL
        /// </summary>
        /// <returns>True if the option card supports CAL</returns>
        private bool IsOptionModuleSupportsCAL()
        {
            // False when the CAL attribute is missing; otherwise its boolean value.
            IAttribute? calSupportAttribute = systemDeviceBrick?.ExtraDataParametersManager?.GetAttribute("MDL#Environment|CFG#States|CFG#ApplicativeStates|PRM#CalAttributes|ATB#IsCalOptionCardSupportsCal");
            return calSupportAttribute != null && calSupportAttribute.AsBoolean();
        }

        /// <summary>
        /// Check the presence of safety module
        /// </summary>
        /// <returns>True if safety module is present</returns>
        private bool CheckIfSafetyModuleIsPresent()
        {
            // A safety module counts as present when the O3CT identification text equals "136" or
            // "143" exactly.
            IAttribute o3ctAttribute = systemDeviceBrick.ParametersManager.GetAttribute(O3CTParamterPath);
            if (o3ctAttribute != null)
            {
                if (o3ctAttribute.AsString().Equals("136") || o3ctAttribute.AsString().Equals("143"))
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        ///  Check if safety configuration is present in dtm
        /// </summary>
        /// <returns>safety configuration present flag</returns>
        private bool CheckIfSafetyConfigurationIsPresent()
        {
            // DTM safety configuration counts as present when the OB3 safety password attribute
            // has non-empty text; any exception while reading it yields false.
            bool safetyConfigurationPresent = false;
            try
            {
                string? fileStatus = systemDeviceBrick?.ParametersManager?.GetAttribute("MDL#Topology|CFG#System_Current|CFG#Drive_Current|CFG#OB3_Current|PRM#OB3_Identification|ATB#OB3_SM_DTM_PWD")?.AsString();
                if (!string.IsNullOrEmpty(fileStatus))
                {
                    safetyConfigurationPresent = true;
                }

            }
            catch (Exception)
            {
            }

            return safetyConfigurationPresent;
        }

        /// <summary>
        /// Check the presence of the second version of the safety module
        /// </summary>
        /// <returns>True if safety module V2 is present</returns>
        private bool CheckIfSafetyModuleV2IsPresent()
        {
            // The second safety module version is recognized by an O3CT text of exactly "142".
            IAttribute o3ctAttribute = systemDeviceBrick.ParametersManager.GetAttribute(O3CTParamterPath);
            if (o3ctAttribute != null && o3ctAttribute.AsString().Equals("142"))
            {
                return true;
            }
            return false;
        }

        private string GetMoreInformationMessage(string stackTrace, string failedArea)
        {
            // Builds the error details: a text chosen by failedReadingFilePath, every decoded file
            // name on its own line, then "Failed Area : ..." when set, and finally the stack
            // trace.
            string ErrorMessage = failedReadingFilePath ? Properties.Resources.ErrorReadingFilePath : Properties.Resources.ErrorReadingFile;
            if (dictionaryOfFileNameAndData != null)
            {
                foreach (KeyValuePair<string, byte[]> keyValuePair in dictionaryOfFileNameAndData)
                {
                    ErrorMessage += keyValuePair.Key + "\n";
                }
            }
            if (failedArea != null && !failedArea.Equals(string.Empty))
            {
                ErrorMessage += ("\nFailed Area : " + failedArea + "\n");
            }
            ErrorMessage += ("\nStack Trace:\n" + stackTrace);
            return ErrorMessage;
        }

        /// <summary>
        /// Clears the preset parameter group.
        /// </summary>
        private void ClearPresetParameterGroup()
        {
            // Parameters whose MutableValue displays as anything other than Never or Internal are
            // made writable before the group is cleared; Never and Internal ones keep their
            // ReadOnly state.
            IGroup? presetParameterGroup = deviceBrick.ParametersManager.GetModel("DeviceParameters").GetGroup(PresetGroupName);
            if (presetParameterGroup != null)
            {
                foreach (IParameter parameter in presetParameterGroup.GetParameters())
                {
                    IExtendedAttribute? attribute1 = parameter.GetAttribute("MutableValue");

                    if (attribute1 != null)
                    {
                        string accessLevel = attribute1.AsDisplayedValue();
                        if (!accessLevel.Equals("Never") && !accessLevel.Equals("Internal"))
                        {
                            IAttribute attribute2 = parameter.GetAttribute("Value").GetProperty("ReadOnly");
                            attribute2?.ChangeFrom(this, false);
                        }
                    }
                }
                // Clear(false) runs after the ReadOnly changes.
                presetParameterGroup.Clear(false);
            }
        }

        /// <summary>
        /// Reads the configuration signature from drive.
        /// </summary>
        /// <returns></returns>
        private byte[] ReadConfSignatureFromDrive()
        {
            // Returns sixteen zero bytes when the protocol is missing, in timeout, or gives a
            // reply that is not [bool, one ReadObjectResult].
            byte[] signature = new byte[16];
            if (deviceBrick.ProtocolsManager != null && !deviceBrick.ProtocolsManager.IsInTimeout())
            {
                // Object 2466 is requested as a ushort; the read value replaces the zero-filled
                // default.
                object[] parameters = [(ushort)2466];
                object[] result = deviceBrick.ProtocolsManager.ExecuteCommunicationService("ReadObjects", parameters);
                if (result != null && result.Length == 2 && result[0] is bool && result[1] is DriveTransportServices.DriveTransportTypes.ReadObjectResult[])
                {
                    DriveTransportServices.DriveTransportTypes.ReadObjectResult[] readObjectResult = (DriveTransportServices.DriveTransportTypes.ReadObjectResult[])result[1];
                    if (readObjectResult != null && readObjectResult.Length == 1)
                    {
                        signature = readObjectResult[0].value;
                    }
                }
            }
            return signature;
        }

        /// <summary>
        /// Does the execute.
        /// </summary>
        /// <param name="arguments">The arguments.</param>
        /// <returns></returns>
        protected override object[] DoExecute(params object[] arguments)
        {
            // In recovery mode the service reports success without touching the drive.
            if (_isDtrModeEnabled)
            {
                return [true];
            }

            // Captured before any transfer; EndExecute reads the signature again and compares the
            // two.
            driveSignatureBefore = DeviceConfigStateCounterUtility.GetSignatureFromDrive(deviceBrick);
            bool isDone = false;
            // Reset on each execution because LoadFromDevice may clear it, and EndExecute reads it
            // afterwards.
            IsRefreshExecuted = true;
            // Default result used when no unlock request is made.
            object[]? protectionOptions = [true];
            continueLockedMode = systemDeviceBrick.ExtraDataParametersManager.GetElement(this.continueInLockmodePath) as IAttribute;

            // A false compatibility check leaves isDone false, so the service returns [false]
            // without touching protection or files.
            if (CheckForFirmwareCompatibility())
            {
                // Operation code handed to the protection unlock service: 1 normally and 3 when
                // the use case ends with one of the connect suffixes.
                int reqOperation = 1;
                if (currentUCAttribute.AsString().EndsWith(ConnectFromOfflineProject) || currentUCAttribute.AsString().EndsWith(ConnectFromHomePage))
                {
                    reqOperation = 3;
                }

                if (transferRights == null)
                {
                    transferRights = new ProtectionOptions();
                }
                // Protection info is read from the drive into transferRights and mirrored into the
                // model before its Psst value is cast to the drive state.
                protectionManager.ReadConfigurationInfo(transferRights);
                protectionManager.UpdateConfigurationIntoToModel(transferRights);
                ProtectionOptions.DriveState driveState = (ProtectionOptions.DriveState)transferRights.Psst;

                bool isSessionFree = false;
                try
                {
                    // On IsPS3FDT systems a session is opened around the session query and closed
                    // in the finally block, even if the query throws.
                    if (((SystemDeviceBrick)systemDeviceBrick).IsPS3FDT())
                    {
                        protocolsManager.ExecuteCommunicationService("OpenSession", null);
                    }
                    object[] sessionInfo = protocolsManager.ExecuteCommunicationService("GetSessionInfo", null);
                    // The reply must be two items with a bool second item; true means the session
                    // is taken, and any other reply leaves isSessionFree false.
                    if (sessionInfo != null && sessionInfo.Length == 2 && sessionInfo[1] is bool sessionFlag)
                    {
                        isSessionFree = !sessionFlag;
                    }
                }
                finally
                {
                    if (((SystemDeviceBrick)systemDeviceBrick).IsPS3FDT())
                    {
                        protocolsManager.ExecuteCommunicationService("CloseSession", [true]);
                    }
                }

                // For a locked drive, online continue-in-lock mode uses the stored password
                // without asking the user; otherwise the protection service asks.
                if (driveState == ProtectionOptions.DriveState.Locked)
                {
                    if (continueLockedMode != null && continueLockedMode.AsBoolean() && kernel.DtmMode == DtmMode.Online)
                    {
                        SecureString? password = protectionManager.ReadPassword();

                        bool isUnlocked = false;
                        // An empty stored password means no unlock attempt, so nothing is loaded
                        // and isDone stays false.
                        if (password.Length != 0)
                        {
                            isUnlocked = protectionManager.LockUnlockDrive(password);
                        }
                        if (isUnlocked)
                        {
                            // After loading, the drive is relocked with the stored password read
                            // again.
                            isDone = LoadFromDevice();
                            SecureString? userPassword = protectionManager.ReadPassword();
                            ProtectionRelock(deviceBrick, userPassword);
                        }
                    }
                    else
                    {
                        // As read here, the reply holds [0] unlocked, [1] relock with stored
                        // password, [2] abort and [3] entered password; fewer than four items
                        // count as a failure to unlock.
                        protectionOptions = ProtectionUnlock(deviceBrick, reqOperation);
                        if (protectionOptions != null && protectionOptions.Length > 3)
                        {
                            isDone = false;
                            // An abort flag leaves isDone false and shows nothing further.
                            if (!(bool)protectionOptions[2])
                            {
                                if ((bool)protectionOptions[0])
                                {
                                    string password = protectionOptions[3] as string;
                                    currentOperationLabelAttribute.ChangeFromString(this, Properties.Resources.UploadParameters);
                                    isDone = LoadFromDevice();
                                    if (isDone)
                                    {
                                        // The device name in the environment model is updated only
                                        // after a successful load.
                                        lanratraParametersManagerPort.UpdateDeviceNameToEnvModel();
                                    }
                                    // The entered password is used to relock except in the two
                                    // connect use cases; the stored-password relock below can
                                    // follow as well when item [1] is true.
                                    if (!currentUCAttribute.AsString().EndsWith(ConnectFromOfflineProject) && !currentUCAttribute.AsString().EndsWith(ConnectFromHomePage))
                                    {
                                        SecureString userPassword = ProtectionUtilities.ToSecureString(password);
                                        ProtectionRelock(deviceBrick, userPassword);
                                    }
                                    if ((bool)protectionOptions[1])
                                    {
                                        SecureString userPassword = protectionManager.ReadPassword();
                                        ProtectionRelock(deviceBrick, userPassword);
                                    }
                                }
                                else
                                {
                                    // A refused unlock is reported both as an Information notice
                                    // and in the status bar.
                                    kernel.ServicesManager.NotifyError(ErrorLevel.Information, Properties.Resources.ERROR_CANNOT_UNLOCK);
                                    currentOperationLabelAttribute.ChangeFromString(this, Properties.Resources.ERROR_CANNOT_UNLOCK);
                                }
                            }
                        }
                        else
                        {
                            kernel.ServicesManager.NotifyError(ErrorLevel.Information, Properties.Resources.ERROR_CANNOT_UNLOCK);
                            currentOperationLabelAttribute.ChangeFromString(this, Properties.Resources.ERROR_CANNOT_UNLOCK);
                        }
                    }
                }
                else if (driveState == ProtectionOptions.DriveState.Unlocked && isSessionFree)
                {
                    if (continueLockedMode != null && continueLockedMode.AsBoolean() && kernel.DtmMode == DtmMode.Online)
                    {
                        isDone = LoadFromDevice();
                    }
                    else if (kernel.DtmMode == DtmMode.Offline)
                    {
                        reqOperation = 5;
                        if (currentUCAttribute.AsString().EndsWith(ConnectFromOfflineProject) || currentUCAttribute.AsString().EndsWith(ConnectFromHomePage))
                        {
                            reqOperation = 6;
                        }

                        protectionOptions = ProtectionUnlock(deviceBrick, reqOperation);
                        if (protectionOptions != null && protectionOptions.Length > 3)
                        {
                            isDone = false;
                            if (!(bool)protectionOptions[2])
                            {
                                if ((bool)protectionOptions[0])
                                {
                                    currentOperationLabelAttribute.ChangeFromString(this, Properties.Resources.UploadParameters);
                                    isDone = LoadFromDevice();
                                    if (isDone)
                                    {
                                        lanratraParametersManagerPort.UpdateDeviceNameToEnvModel();
                                    }
                                }
                                else
                                {
                                    kernel.ServicesManager.NotifyError(ErrorLevel.Information, Properties.Resources.ERROR_CANNOT_UNLOCK);
                                    currentOperationLabelAttribute.ChangeFromString(this, Properties.Resources.ERROR_CANNOT_UNLOCK);
                                }
                            }
                        }
                        else
                        {
                            kernel.ServicesManager.NotifyError(ErrorLevel.Information, Properties.Resources.ERROR_CANNOT_UNLOCK);
                            currentOperationLabelAttribute.ChangeFromString(this, Properties.Resources.ERROR_CANNOT_UNLOCK);
                        }
                    }
                    else
                    {
                        isDone = LoadFromDevice();
                    }
                }
                else
                {
                    isDone = LoadFromDevice();
                    if (kernel.DtmMode == DtmMode.Online && continueLockedMode != null && continueLockedMode.AsBoolean())
                    {
                        SecureString? password = protectionManager.ReadPassword();
                        if (password.Length != 0)
                        {
                            ProtectionRelock(deviceBrick, password);
                        }
                    }
                }
            }
            // The service result is a single-item array holding the load outcome.
            return [isDone];
        }

        /// <summary>
        /// Uploads the conf file.
        /// </summary>
        /// <param name="confPackageFilePath">The storage path.</param>
        /// <returns></returns>
        private byte[] UploadConfPackageFile(string confPackageFilePath)
        {
            // Returns the file bytes only when the transfer reports success; a timeout, a failure
            // or a short reply yields null.
            byte[]? confPackage = null;
            bool isCompleted = false;
            string failureStatus = null;
            bool isTimeOutExceeded = false;
            object[]? outputResult = null;
            FileTransferArgs fileTransferArgs = new FileTransferArgs();

            fileTransferArgs.FileOpenMode = "r";
            fileTransferArgs.FilePath = confPackageFilePath;
            fileTransferArgs.OperationAborted = false;
            // The progress thread starts before the transfer and polls the FileTransferArgs byte
            // count until uploadFileExecutionCompleted becomes true.
            Thread updateProgressThread = new Thread(NotifyUploadProgressStatus);
            updateProgressThread.Start(fileTransferArgs);

            // The O1CT value chooses the byte divisor used by the progress thread.
            IAttribute? O1CTParameter = deviceParameterModel.GetConfiguration("RAM").GetParameter("O1CT").GetAttribute("Value");
            if (O1CTParameter != null)
            {
                o1ctValue = O1CTParameter.AsString();
            }
            uploadFileExecutionCompleted = false;
            // No transfer is attempted when the protocol is already in timeout; the interruption
            // panel is shown instead.
            if (!protocolsManager.IsInTimeout())
            {
                outputResult = protocolsManager.ExecuteCommunicationService("UploadFile", [fileTransferArgs]);
            }
            else
            {
                isTimeOutExceeded = true;
            }
            // Setting the flag ends the progress thread's loop whether the transfer ran or not.
            uploadFileExecutionCompleted = true;
            // The reply is read as [0] success flag parsed from its text, [1] file bytes on
            // success and [2] failure text otherwise, and is used only with at least three items.
            if (outputResult != null && outputResult.Length > 2)
            {
                _ = bool.TryParse(outputResult[0].ToString(), out isCompleted);
                if (isCompleted)
                {
                    confPackage = outputResult[1] as byte[];
                }
                else
                {
                    failureStatus = outputResult[2] as string;
                }
            }
            // The non-short-circuit OR always queries IsInTimeout; either a timeout during the
            // transfer or the earlier skip shows the danger panel.
            if (protocolsManager.IsInTimeout() | isTimeOutExceeded)
            {
                DisplayModalDialogBox("TransferInterruptionDangerScreen", false, null);
            }
            // Failure text from the transfer is shown in a dialog after the resources are switched
            // to the current UI culture, if one is set.
            if (!isCompleted && !string.IsNullOrEmpty(failureStatus))
            {
                CultureInfo? _presentCulture = kernel.ServicesManager.GetUICulture();
                if (_presentCulture != null)
                {
                    Properties.Resources.Culture = _presentCulture;
                }
                Trace.WriteLine("FMP: UploadConfPackageFile status : " + failureStatus);
                MsgConf msgConf = new MsgConf(MsgIco.Information, MsgStyle.ModalApplication, MsgBt.Ok, Properties.Resources.Message_Title_Upload_Status);
                IList<string> msgList = [failureStatus];
                (deviceBrick as DeviceBrick)?.functionManager.DisplayMessageDialogBox(msgConf, msgList);
            }
            return confPackage;
        }

        /// <summary>
        /// Checks the compatible messages.
        /// </summary>
        /// <returns></returns>
        private bool CheckForFirmwareCompatibility()
        {
            // Download-only downgraded mode stops the upload with an error; otherwise a
            // non-neutral compatibility mode under downgraded communication asks the user, and
            // only the drive-inconsistent case returns false.
            bool isContinue = true;
            if (DowngradedCom() && (DowngradedMode() == _DOWNLOAD_ONLY_MODE))
            {
                kernel.ServicesManager.NotifyError(ErrorLevel.Error, Properties.Resources.ERROR_UPLOAD_ABORTED_FIRMWARE_VERSION);
                isContinue = false;
            }
            else
            {
                string compatibilityMode = CompatibilityMode();
                if (DowngradedCom() && CompatibilityMode() != _NUTRAL_CMPT_MODE)
                {
                    if (ShowQuestionBox(CompatibilityMode()) == false)
                    {
                        isContinue = false;
                    }
                }

                // A device-inconsistent mode resets the model to factory settings with consistency
                // disabled, whether or not communication is downgraded; the finally block
                // re-enables consistency even when the reset throws.
                if (compatibilityMode == _DEVICE_INCONST_CMPT_MODE)
                {
                    if (lanratraParametersManagerPort != null && lanratraParametersManagerPort.DisableConsistency())
                    {
                        try
                        {
                            lanratraParametersManagerPort.ResetToFactorySettings();
                        }
                        finally
                        {
                            lanratraParametersManagerPort.EnableConsistency();
                        }
                    }
                }
            }

            return isContinue;
        }

        #region Public methods

        /// <summary>
        /// Shows the question box.
        /// </summary>
        /// <param name="compatibilityMode">The compatibility mode.</param>
        /// <returns></returns>
        public bool ShowQuestionBox(string compatibilityMode)
        {
            // Each known mode shows an OK-only dialog with a title and explanation; only
            // DRIVE_INCONSISTENT returns false, and an unknown mode shows nothing and returns
            // true.
            bool isContinueUpload = true;
            DialogBoxUtility.DialogBoxStyle dialogStyle;
            IList<string> dataList = new List<string>();

            switch (compatibilityMode)
            {

                case _DRIVE_SUPR_CMPT_MODE:
                    dataList.Add(Properties.Resources.FWC_STMT_TITLE);
                    dataList.Add(Properties.Resources.FWC_STMT_UPLOAD_AVOIDANCE_SUPIRIOR);
                    dialogStyle = DialogBoxUtility.DialogBoxStyle.OK;
                    DisplayModalDialogBox("CompatHyperlinkConfirmationId", true, dataList, dialogStyle);
                    break;

                case _DRIVE_INCONST_CMPT_MODE:
                    dataList.Add(Properties.Resources.FWC_STMT_TITLE);
                    dataList.Add(Properties.Resources.FWC_STMT_UPLOAD_AVOIDANCE_DRIVE_INCONST);
                    dialogStyle = DialogBoxUtility.DialogBoxStyle.OK;
                    DisplayModalDialogBox("CompatHyperlinkConfirmationId", true, dataList, dialogStyle);
                    isContinueUpload = false;
                    break;

                case _DEVICE_INCONST_CMPT_MODE:
                    dataList.Add(Properties.Resources.FWC_STMT_TITLE);
                    dataList.Add(Properties.Resources.FWC_STMT_UPLOAD_AVOIDANCE_DEVICE_INCONST);
                    dialogStyle = DialogBoxUtility.DialogBoxStyle.OK;
                    DisplayModalDialogBox("CompatHyperlinkConfirmationId", true, dataList, dialogStyle);
                    break;
            }

            return isContinueUpload;
        }
        #endregion Public methods

        /// <summary>
        /// Notify status of upload progress.
        /// </summary>
        /// <param name="args">The parameters Needed to upload the file.</param>
        private void NotifyUploadProgressStatus(object args)
        {
            // Loops without pausing until the transfer flag is set, sending no progress while the
            // O1CT value is empty.
            FileTransferArgs? fileTransferArgs = args as FileTransferArgs;
            if (fileTransferArgs != null)
            {
                while (!uploadFileExecutionCompleted)
                {
                    if (!string.IsNullOrEmpty(o1ctValue) && o1ctValue != "ADV")
                    {
                        // Scales transferred bytes to file counts, for example 20 files and 1176
                        // bytes give 20*1176/2352 = 10, which NotifyProgress reports as 50
                        // percent; an "ADV" value uses 2759 instead.
                        uint numberOfBytesUploaded = dictionaryOfFileNamesAndTheirVersionCount * fileTransferArgs.NumberOfByteTransferred / 2352u;
                        NotifyProgress(Properties.Resources.UPLOADING_CONFIG_DATA, dictionaryOfFileNamesAndTheirVersionCount, numberOfBytesUploaded);
                    }
                    else if (!string.IsNullOrEmpty(o1ctValue) && o1ctValue == "ADV")
                    {
                        uint numberOfBytesUploaded = dictionaryOfFileNamesAndTheirVersionCount * fileTransferArgs.NumberOfByteTransferred / 2759u;
                        NotifyProgress(Properties.Resources.UPLOADING_CONFIG_DATA, dictionaryOfFileNamesAndTheirVersionCount, numberOfBytesUploaded);
                    }
                }
            }
        }

        /// <summary>
        /// Decodes the pck file, Converts the file to Cusconf, Commoncfg ,base preset file which the DTM supports.
        /// </summary>
        private void DecodeThePckAndCompatibilityFiles()
        {
            // The decoded dictionary is always replaced; with fewer than three zip entries it
            // stays empty and no file is loaded.
            dictionaryOfFileNameAndData = new Dictionary<string, byte[]>();
            if (dictionaryOfUploadedFilesAndData != null && dictionaryOfUploadedFilesAndData.Count >= 3)
            {
                foreach (KeyValuePair<string, byte[]> keyValuePair in dictionaryOfUploadedFilesAndData)
                {
                    //If file(ConfPackage.cfg.zip) contains conf.pck file, then Decode
                    if (keyValuePair.Key.Equals("Conf.pck"))
                    {
                        // Conf.pck is a sequence of records: one length byte, that many ASCII path
                        // bytes, a 4-byte big-endian content length, then the content bytes.
                        byte[] confFileData = keyValuePair.Value;
                        int upperBound = 0;
                        while (upperBound < confFileData.Length)
                        {
                            byte filePathLength = confFileData[upperBound];
                            byte[] filePath = new byte[filePathLength];
                            upperBound++;
                            // The flag is true only while the path is copied, so an exception
                            // thrown by that copy, when the path runs past the end, selects the
                            // file-path error text.
                            failedReadingFilePath = true;
                            Array.Copy(confFileData, upperBound, filePath, 0, filePath.Length);
                            string filePathEncoded = Encoding.ASCII.GetString(filePath);
                            upperBound += filePathLength;
                            // Upload upto file content length
                            failedReadingFilePath = false;
                            // Content length bytes are reversed for BitConverter on a
                            // little-endian host; bytes 00 00 01 00 become 00 01 00 00, read as
                            // 256.
                            byte[] fileContentLength = new byte[4];
                            Array.Copy(confFileData, upperBound, fileContentLength, 0, fileContentLength.Length);
                            Array.Reverse(fileContentLength);
                            uint fileContentLengthUInt = BitConverter.ToUInt32(fileContentLength, 0);
                            upperBound += fileContentLength.Length;
                            // A declared length larger than the bytes left stops decoding with
                            // InvalidDataException, which LoadFromDevice reports under the
                            // decoding area.
                            if (fileContentLengthUInt > (uint)(confFileData.Length - upperBound))
                            {
                                throw new InvalidDataException("Conf.pck file content length exceeds the package size.");
                            }
                            // Upload file content
                            byte[] confPackageData = new byte[fileContentLengthUInt];
                            // The content is copied into its own array and the cursor moves past
                            // it to the next record's length byte.
                            Array.Copy(confFileData, upperBound, confPackageData, 0, confPackageData.Length);
                            upperBound += confPackageData.Length;
                            // Normalize file path
                            filePathEncoded = filePathEncoded.Trim('\0');
                            // Trailing or leading NUL characters and leading slashes are removed,
                            // so "/Modules/Conf/1/ADV/IPCL/Config.eth" is stored as
                            // "Modules/Conf/1/ADV/IPCL/Config.eth".
                            string normalizedFilePath = filePathEncoded.TrimStart('/');
                            // When a path appears twice, the first record is kept.
                            if (!dictionaryOfFileNameAndData.ContainsKey(normalizedFilePath))
                            {
                                dictionaryOfFileNameAndData.Add(normalizedFilePath, confPackageData);
                            }
                        }
                    }
                    else
                    {
                        // Add extracted file to dictionary
                        if (!dictionaryOfFileNameAndData.ContainsKey(keyValuePair.Key))
                        {
                            // Other zip entries, such as PrdConfigPackCompat.cfg or
                            // ConfPreset.ini, are kept under their bare file names.
                            dictionaryOfFileNameAndData.Add(keyValuePair.Key, keyValuePair.Value);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Unzips the conf package file.
        /// </summary>
        /// <param name="confPackageFileData">The conf file.</param>
        private void UnZipTheConfPackageFile(byte[] confPackageFileData)
        {
            using ZipInputStream stream = new ZipInputStream(new MemoryStream(confPackageFileData));
            // Entries are keyed by the text after the last '/', so "x/y/ConfPreset.ini" becomes
            // "ConfPreset.ini"; directory entries and entries without a name are skipped.
            dictionaryOfUploadedFilesAndData = new Dictionary<string, byte[]>();
            ZipEntry entry;

            while ((entry = stream.GetNextEntry()) != null)
            {
                if (!entry.IsDirectory && entry.FileName != null)
                {
                    int lastFolderIndex = entry.FileName.LastIndexOf("/", StringComparison.Ordinal);
                    string extractedFileName = entry.FileName;
                    if (lastFolderIndex != -1)
                    {
                        lastFolderIndex = lastFolderIndex + 1;
                        extractedFileName = entry.FileName.Substring(lastFolderIndex, entry.FileName.Length - lastFolderIndex);
                    }

                    try
                    {
                        // When a file name repeats, the first entry is kept and the later one is
                        // not read.
                        if (!dictionaryOfUploadedFilesAndData.ContainsKey(extractedFileName))
                        {
                            byte[] extractedFile = new byte[entry.UncompressedSize];
                            int offset = 0, read;
                            // Read is called repeatedly until UncompressedSize bytes arrive or the
                            // stream returns no more data.
                            while (offset < extractedFile.Length && (read = stream.Read(extractedFile, offset, extractedFile.Length - offset)) > 0)
                            {
                                offset += read;
                            }
                            dictionaryOfUploadedFilesAndData.Add(extractedFileName, extractedFile);
                        }
                    }
                    catch (Exception)
                    {
                        // A read failure stops extraction and keeps the entries gathered so far;
                        // the decoder then proceeds only if at least three are present.
                        return;
                    }
                }
            }
        }

        /// <summary>
        /// Displays the modal dialog box.
        /// </summary>
        /// <param name="panelId">The panel id.</param>
        /// <param name="showBorder">The show border.</param>
        /// <param name="userData">The user data.</param>
        /// <returns></returns>
        public int DisplayModalDialogBox(string panelId, bool showBorder, params object[]? userData)
        {
            // Uses the first FunctionsManagerBrick found and returns the first dialog result cast
            // to int; with no such brick it returns 0.
            int retValue = 0;
            IList<FunctionsManagerBrick> functionsManagerBrick = kernel.ElementsProvider.GetElements<FunctionsManagerBrick>();
            if (functionsManagerBrick.Count > 0)
            {
                FunctionsManagerBrick functionsBrick = functionsManagerBrick[0];
                object[] retValues = showBorder ? functionsBrick.DisplayComplexDialogBox(panelId, userData) : functionsBrick.DisplayComplexDialogBoxNoBorder(panelId, userData);
                retValue = (int)retValues[0];
            }
            return retValue;
        }

        /// <summary>
        /// Notifies the progress.
        /// </summary>
        /// <param name="title">The title.</param>
        /// <param name="total">The total.</param>
        /// <param name="current">The current.</param>
        protected virtual void NotifyProgress(string? title, uint total, uint current)
        {
            // An empty title with zero total and zero current gives 0 percent; otherwise current
            // at or above total gives 100, which also avoids dividing by a zero total.
            ushort progressValueToNotify = 0;
            if (title == null && total == 0 && current == 0)
            {
                title = string.Empty;
            }
            else
            {
                // Integer division truncates, for example 7 of 20 gives 35; an event goes out only
                // when the percentage differs from the last one sent.
                if (current >= total)
                    progressValueToNotify = 100;
                else
                    progressValueToNotify = (ushort)(current * 100 / total);
            }
            if (progressValue != progressValueToNotify)
            {
                progressValue = progressValueToNotify;
                onProgressElement.Attributes[TitleAttributeName].Value = title;

                onProgressElement.Attributes[PercentAttributeName].Value = progressValueToNotify.ToString(NumberFormatInfo.InvariantInfo);
                // The event carries the element's XML, for example <OnProgress title="..."
                // percent="35" />; both the progress thread and LoadFromDevice call this method
                // and share the element.
                kernel.ServicesManager.NotifyEvent("OnProgress", progressDocument.InnerXml);
            }
        }

        /// <summary>
        /// Computes the combined signature for Configurations.cfg and Common.cfg
        /// </summary>
        /// <returns></returns>
        private byte[] ComputeConfigurationSignature()
        {
            // Concatenates the custom, common, option (only with a communication card) and
            // embedded Ethernet parts in that order and returns their 16-byte MD5; a null part is
            // left out.
            List<byte> concatenatedBytes = new List<byte>();

            byte[] confCustomSignatureBytes = GetConfCustomSignature();

            if (confCustomSignatureBytes != null)
            {
                concatenatedBytes.AddRange(confCustomSignatureBytes);
            }

            byte[] confCommonSignatureBytes = GetConfCommonSignature();

            if (confCommonSignatureBytes != null)
            {
                concatenatedBytes.AddRange(confCommonSignatureBytes);
            }

            if (communicationCardExists)
            {
                byte[] comOptionSignatureBytes = GetComOptionSignature();

                if (comOptionSignatureBytes != null)
                {
                    concatenatedBytes.AddRange(comOptionSignatureBytes);
                }
            }

            byte[] ethernetConfSignatureBytes = GetEtherntConfSignature();

            if (ethernetConfSignatureBytes != null)
            {
                concatenatedBytes.AddRange(ethernetConfSignatureBytes);
            }

            return MD5.Create().ComputeHash(concatenatedBytes.ToArray());
        }

        /// <summary>
        /// Gets the com option signature.
        /// </summary>
        /// <returns></returns>
        private byte[] GetComOptionSignature()
        {
            // Returns the MD5 of this package entry, or null when the decoded dictionary has no
            // entry under this exact key.
            string comOptionFile = "/Ethernet/ComOption.cfg";
            byte[]? comOptionSignature = null;

            if (dictionaryOfFileNameAndData.ContainsKey(comOptionFile))
            {
                byte[] comOptionBytes = dictionaryOfFileNameAndData[comOptionFile];
                comOptionSignature = MD5.Create().ComputeHash(comOptionBytes);
            }

            return comOptionSignature;
        }

        /// <summary>
        /// Gets the ethernt conf signature.
        /// </summary>
        /// <returns></returns>
        private byte[] GetEtherntConfSignature()
        {
            // The key matches the path produced by Conf.pck decoding for the embedded Ethernet
            // file; null when it is absent.
            string ethernetConfFile = "Modules/Conf/1/ADV/IPCL/Config.eth";
            byte[]? ethernetConfSignature = null;

            if (dictionaryOfFileNameAndData.ContainsKey(ethernetConfFile))
            {
                byte[] ethernetConfBytes = dictionaryOfFileNameAndData[ethernetConfFile];
                ethernetConfSignature = MD5.Create().ComputeHash(ethernetConfBytes);
            }

            return ethernetConfSignature;
        }

        /// <summary>
        /// Gets the conf common signature.
        /// </summary>
        /// <returns></returns>
        private byte[] GetConfCommonSignature()
        {
            // Appends a 2-byte id and 4-byte CRC per name; for a missing file the zero-filled
            // buffers stay untouched, so six zero bytes are appended.
            List<byte> concatenatedBytes = new List<byte>();

            foreach (string confFile in commonFiles)
            {
                byte[] crc = new byte[4];
                byte[] fileId = new byte[2];

                GetFileIdAndCRC(confFile, ref fileId, ref crc);

                if (fileId != null && crc != null)
                {
                    concatenatedBytes.AddRange(fileId);
                    concatenatedBytes.AddRange(crc);
                }
            }
            return concatenatedBytes.ToArray();
        }

        /// <summary>
        /// Gets the conf file signature.
        /// </summary>
        /// <returns></returns>
        private byte[] GetConfCustomSignature()
        {
            // Builds 18 bytes per name when it takes either of the first two layouts and 6 bytes
            // for a commonFiles name; for example CfgMotorPrm adds id, CRC and twelve zeros, and
            // CfgBaseNotFactVar adds only id and CRC.
            List<byte> concatenatedBytes = new List<byte>();

            foreach (string confFile in confFilesInOrderOfValRank)
            {
                byte[] crc = new byte[4];
                byte[] fileId = new byte[2];

                GetFileIdAndCRC(confFile, ref fileId, ref crc);

                if (fileId != null && crc != null)
                {
                    if (!confCommonFiles.Contains(confFile) && !commonFiles.Contains(confFile))
                    {
                        concatenatedBytes.AddRange(fileId);
                        concatenatedBytes.AddRange(crc);

                        // adding 6 byte 0x00,version and crc(2 byte version and 4byte crc),
                        for (int i = 0; i < 2; i++)
                        {
                            // Two 6-byte zero blocks follow the id and CRC.
                            concatenatedBytes.AddRange(new byte[6]);
                        }
                    }
                    else if (confCommonFiles.Contains(confFile))
                    {
                        concatenatedBytes.AddRange(fileId);
                        concatenatedBytes.AddRange(crc);

                        // Here the CRC is repeated three more times instead of the zero blocks,
                        // keeping the 18-byte size.
                        for (int i = 0; i < 3; i++)
                        {
                            concatenatedBytes.AddRange(crc);
                        }
                    }
                    else if (commonFiles.Contains(confFile))
                    {
                        concatenatedBytes.AddRange(fileId);
                        concatenatedBytes.AddRange(crc);
                    }
                }
            }
            return concatenatedBytes.ToArray();
        }

        /// <summary>
        /// Gets the file id and CRC.
        /// </summary>
        /// <param name="fileName">Name of the file.</param>
        /// <param name="fileId">The file id.</param>
        /// <param name="crc">The CRC.</param>
        private void GetFileIdAndCRC(string fileName, ref byte[] fileId, ref byte[] crc)
        {
            // Turns a bare name into its package path: CfgCommonPrm becomes
            // Custom/ConfCmn/CfgCommonPrm.cfg, ComOption and EthernetEmb go under Modules/,
            // PrdConfigPackCompat.cfg stays at the top, and any other name goes under
            // Custom/Conf0/.
            fileName += ".cfg";

            if (confCommonFiles.Contains(fileName))
            {
                fileName = "Custom/ConfCmn/" + fileName;
            }
            else if (fileName.Equals("ComOption.cfg") || fileName.Equals("EthernetEmb.cfg"))
            {
                fileName = "Modules/" + fileName;
            }
            else if (!fileName.Equals("PrdConfigPackCompat.cfg"))
            {
                fileName = "Custom/Conf0/" + fileName;
            }

            if (dictionaryOfFileNameAndData.ContainsKey(fileName))
            {
                byte[] confBytes = dictionaryOfFileNameAndData[fileName];
                // The id is bytes 2 and 3 of the file and the CRC its last four bytes; a missing
                // file leaves both buffers as given, and a file shorter than four bytes makes
                // Array.Copy throw.
                Array.Copy(confBytes, 2, fileId, 0, 2);
                Array.Copy(confBytes, confBytes.Length - 4, crc, 0, 4);
            }
        }

        /// <summary>
        /// Checking IP info before doing a Upload
        /// </summary>
        private void CheckIPRelatedInfoBeforeUpload()
        {
            // Only with the Control Interface Plus kernel flag, project IP settings are captured
            // before the upload: embedded settings without a communication card, option settings
            // with one.
            if (kernel.IsControlInterfacePlus)
            {
                IConfiguration? ramConfiguration;
                ramConfiguration = deviceParameterModel?.GetConfiguration("RAM");
                if (ramConfiguration != null)
                {
                    if (!communicationCardExists)
                    {
                        projectEthernetInfo = ReadParamsUtility.GetEmbeddedEthernetInfoFromProject(ramConfiguration);
                    }
                    else
                    {
                        projectEthernetInfo = ReadParamsUtility.GetOptionEthernetInfoFromProject(ramConfiguration);
                    }
                }
            }
        }

        /// <summary>
        /// Checking IP info after doing a Upload
        /// </summary>
        private void CheckIPRelatedInfoAfterUpload()
        {
            // Device IP settings are read after every successful upload; comparison with the
            // project and writing into the model happen only with Control Interface Plus.
            IAttribute refreshIpInfo = systemDeviceBrick.ExtraDataParametersManager.GetAttribute("MDL#Environment|CFG#ApplicativeStates|ATB#RefreshIpInfo");
            IConfiguration? ramConfiguration = deviceParameterModel.GetConfiguration("RAM");

            if (!communicationCardExists)
            {
                deviceEthernetInfo = ReadParamsUtility.GetEmbeddedEthernetInfoFromDevice(deviceBrick, ramConfiguration);
            }
            else
            {
                deviceEthernetInfo = ReadParamsUtility.GetEmbeddedEthernetInfoFromDevice(deviceBrick, ramConfiguration);
                deviceOptionEthernetInfo = ReadParamsUtility.GetOptionEthernetInfoFromDevice(deviceBrick, ramConfiguration);
            }

            if (kernel.IsControlInterfacePlus)
            {
                if (!communicationCardExists)
                {
                    IAttribute projectIpInfo = systemDeviceBrick.ExtraDataParametersManager.GetAttribute("MDL#Environment|CFG#ApplicativeStates|ATB#ProjectIpInfo");
                    IAttribute deviceIpInfo = systemDeviceBrick.ExtraDataParametersManager.GetAttribute("MDL#Environment|CFG#ApplicativeStates|ATB#DeviceIpInfo");

                    // On a mismatch, both settings are stored as XML in the environment, a warning
                    // dialog compares them, and the configuration state parameter is reset to its
                    // defaults.
                    if (projectEthernetInfo != null && !(projectEthernetInfo.Equals(deviceEthernetInfo)))
                    {
                        AddObjectToString(projectIpInfo, deviceIpInfo, refreshIpInfo);
                        if (!fdtIdentification.AsString().Contains("Unity"))
                        {
                            (deviceBrick as DeviceBrick)?.functionManager.DisplayComplexDialogBox("UploadEthernetWarningDialog", projectEthernetInfo, deviceEthernetInfo, true, false);
                        }
                        else
                        {
                            (deviceBrick as DeviceBrick)?.functionManager.DisplayComplexDialogBox("UploadEthernetWarningDialog", projectEthernetInfo, deviceEthernetInfo, true, true);
                        }
                        if (configStateParam != null)
                        {
                            configStateParam.ResetToDefaultValue();
                        }
                    }
                }
                else
                {
                    IAttribute projectOptionIpInfo = systemDeviceBrick.ExtraDataParametersManager.GetAttribute("MDL#Environment|CFG#ApplicativeStates|ATB#ProjectOptionIpInfo");
                    IAttribute deviceOptionIpInfo = systemDeviceBrick.ExtraDataParametersManager.GetAttribute("MDL#Environment|CFG#ApplicativeStates|ATB#DeviceOptionIpInfo");
                    // With a communication card the project settings captured before the upload
                    // are compared with the option settings read from the device.
                    if (projectEthernetInfo != null && !(projectEthernetInfo.Equals(deviceOptionEthernetInfo)))
                    {
                        AddObjectToString(projectOptionIpInfo, deviceOptionIpInfo, refreshIpInfo);
                        if (!fdtIdentification.AsString().Contains("Unity"))
                        {
                            ((DeviceBrick)deviceBrick).functionManager.DisplayComplexDialogBox("UploadEthernetWarningDialog", projectEthernetInfo, deviceOptionEthernetInfo, true, false);
                        }
                        else
                        {
                            ((DeviceBrick)deviceBrick).functionManager.DisplayComplexDialogBox("UploadEthernetWarningDialog", projectEthernetInfo, deviceOptionEthernetInfo, true, true);
                        }
                        if (configStateParam != null)
                        {
                            configStateParam.ResetToDefaultValue();
                        }
                    }
                }
                // Device settings then overwrite the model's IP parameters: always the embedded
                // ones, plus the option ones when a card exists.
                if (!communicationCardExists)
                {
                    UpdateIpInModel(deviceEthernetInfo);
                }
                else
                {
                    UpdateIpInModel(deviceEthernetInfo);
                    UpdateIpInModelOption(deviceOptionEthernetInfo);
                }
            }
        }

        /// <summary>
        /// Updation of  IP Info on the Model
        /// </summary>
        private void UpdateIpInModel(EthernetInfo ethernetInfo)
        {
            // Writes the embedded address, mask and gateway octets into the RAM IC, IM and IG
            // parameters, only while the IM00 value, read as a short, is non-zero.
            if (deviceParameterModel != null)
            {
                IConfiguration? ramConfiguration = deviceParameterModel.GetConfiguration("RAM");
                IConfiguration? configuration = ramConfiguration;

                if (ramConfiguration != null && (short)configuration.GetParameter("IM00").GetAttribute("Value").AsObject() != 0)
                {
                    // Each of the three fields is written only when it parses as an address;
                    // GetAddressBytes supplies the four octets, stored in order in the 01 to 04
                    // parameters.
                    if (!string.IsNullOrEmpty(ethernetInfo.IPAddess) && IPAddress.TryParse(ethernetInfo.IPAddess, out IPAddress? ipAddressToBeStored))
                    {
                        byte[] ipAddress = ipAddressToBeStored.GetAddressBytes();
                        IExtendedAttribute firstByte = configuration.GetParameter("IC01").GetAttribute("Value");
                        IExtendedAttribute secondByte = configuration.GetParameter("IC02").GetAttribute("Value");
                        IExtendedAttribute thirdByte = configuration.GetParameter("IC03").GetAttribute("Value");
                        IExtendedAttribute fourthByte = configuration.GetParameter("IC04").GetAttribute("Value");
                        firstByte.ChangeFrom(this, ipAddress[0]);
                        secondByte.ChangeFrom(this, ipAddress[1]);
                        thirdByte.ChangeFrom(this, ipAddress[2]);
                        fourthByte.ChangeFrom(this, ipAddress[3]);
                    }

                    if (!string.IsNullOrEmpty(ethernetInfo.SubnetMask) && IPAddress.TryParse(ethernetInfo.SubnetMask, out IPAddress? subMaskToBeStored))
                    {
                        byte[] subMask = subMaskToBeStored.GetAddressBytes();
                        IExtendedAttribute firstByte = configuration.GetParameter("IM01").GetAttribute("Value");
                        IExtendedAttribute secondByte = configuration.GetParameter("IM02").GetAttribute("Value");
                        IExtendedAttribute thirdByte = configuration.GetParameter("IM03").GetAttribute("Value");
                        IExtendedAttribute fourthByte = configuration.GetParameter("IM04").GetAttribute("Value");
                        firstByte.ChangeFrom(this, subMask[0]);
                        secondByte.ChangeFrom(this, subMask[1]);
                        thirdByte.ChangeFrom(this, subMask[2]);
                        fourthByte.ChangeFrom(this, subMask[3]);
                    }

                    if (!string.IsNullOrEmpty(ethernetInfo.Gateway) && IPAddress.TryParse(ethernetInfo.Gateway, out IPAddress? gatewayToBeStored))
                    {
                        byte[] gateway = gatewayToBeStored.GetAddressBytes();
                        IExtendedAttribute firstByte = configuration.GetParameter("IG01").GetAttribute("Value");
                        IExtendedAttribute secondByte = configuration.GetParameter("IG02").GetAttribute("Value");
                        IExtendedAttribute thirdByte = configuration.GetParameter("IG03").GetAttribute("Value");
                        IExtendedAttribute fourthByte = configuration.GetParameter("IG04").GetAttribute("Value");
                        firstByte.ChangeFrom(this, gateway[0]);
                        secondByte.ChangeFrom(this, gateway[1]);
                        thirdByte.ChangeFrom(this, gateway[2]);
                        fourthByte.ChangeFrom(this, gateway[3]);
                    }
                }
            }
        }

        /// <summary>
        /// Updation of Option IP Info on the Model
        /// </summary>
        private void UpdateIpInModelOption(EthernetInfo ethernetInfo)
        {
            if (deviceParameterModel != null)
            {
                IConfiguration? ramConfiguration = deviceParameterModel.GetConfiguration("RAM");
                IConfiguration? configuration = ramConfiguration;

                // The option variant uses IM10 as its gate and also requires all three strings to
                // be non-null before any of them is parsed.
                if (ramConfiguration != null && (short)configuration.GetParameter("IM10").GetAttribute("Value").AsObject() != 0 && ethernetInfo.IPAddess != null && ethernetInfo.SubnetMask != null && ethernetInfo.Gateway != null)
                {
                    // Octets go to the IC11 to IC14, IM11 to IM14 and IG11 to IG14 parameters; a
                    // field that fails to parse is skipped without affecting the others.
                    if (IPAddress.TryParse(ethernetInfo.IPAddess, out IPAddress? ipAddressToBeStored))
                    {
                        byte[] ipAddress = ipAddressToBeStored.GetAddressBytes();
                        IExtendedAttribute firstByte = configuration.GetParameter("IC11").GetAttribute("Value");
                        IExtendedAttribute secondByte = configuration.GetParameter("IC12").GetAttribute("Value");
                        IExtendedAttribute thirdByte = configuration.GetParameter("IC13").GetAttribute("Value");
                        IExtendedAttribute fourthByte = configuration.GetParameter("IC14").GetAttribute("Value");
                        firstByte.ChangeFrom(this, ipAddress[0]);
                        secondByte.ChangeFrom(this, ipAddress[1]);
                        thirdByte.ChangeFrom(this, ipAddress[2]);
                        fourthByte.ChangeFrom(this, ipAddress[3]);
                    }

                    if (IPAddress.TryParse(ethernetInfo.SubnetMask, out IPAddress? subMaskToBeStored))
                    {
                        byte[] subMask = subMaskToBeStored.GetAddressBytes();
                        IExtendedAttribute firstByte = configuration.GetParameter("IM11").GetAttribute("Value");
                        IExtendedAttribute secondByte = configuration.GetParameter("IM12").GetAttribute("Value");
                        IExtendedAttribute thirdByte = configuration.GetParameter("IM13").GetAttribute("Value");
                        IExtendedAttribute fourthByte = configuration.GetParameter("IM14").GetAttribute("Value");
                        firstByte.ChangeFrom(this, subMask[0]);
                        secondByte.ChangeFrom(this, subMask[1]);
                        thirdByte.ChangeFrom(this, subMask[2]);
                        fourthByte.ChangeFrom(this, subMask[3]);
                    }

                    if (IPAddress.TryParse(ethernetInfo.Gateway, out IPAddress? gatewayToBeStored))
                    {
                        byte[] gateway = gatewayToBeStored.GetAddressBytes();
                        IExtendedAttribute firstByte = configuration.GetParameter("IG11").GetAttribute("Value");
                        IExtendedAttribute secondByte = configuration.GetParameter("IG12").GetAttribute("Value");
                        IExtendedAttribute thirdByte = configuration.GetParameter("IG13").GetAttribute("Value");
                        IExtendedAttribute fourthByte = configuration.GetParameter("IG14").GetAttribute("Value");
                        firstByte.ChangeFrom(this, gateway[0]);
                        secondByte.ChangeFrom(this, gateway[1]);
                        thirdByte.ChangeFrom(this, gateway[2]);
                        fourthByte.ChangeFrom(this, gateway[3]);
                    }
                }
            }
        }

        /// <summary>
        /// Converting EthernetInfo object to a String object
        /// </summary>
        private void AddObjectToString(IAttribute projectIpInfoAttrib, IAttribute deviceIpInfoAttrib, IAttribute refreshIpInfoAttrb)
        {
            // XML-serializes the project settings and the device settings (option ones with a
            // card) into the two attributes, then inverts the refresh flag so its value changes on
            // every call; any exception is swallowed.
            try
            {
                if (projectIpInfoAttrib != null && deviceIpInfoAttrib != null && projectEthernetInfo != null)
                {
                    var xmlserializer = new System.Xml.Serialization.XmlSerializer(typeof(EthernetInfo));
                    StringBuilder strBuilder = new StringBuilder();
                    using (var stringWriter = new StringWriter(strBuilder))
                    {
                        xmlserializer.Serialize(stringWriter, projectEthernetInfo);
                    }
                    projectIpInfoAttrib.ChangeFrom(this, strBuilder.ToString());
                    strBuilder = new StringBuilder();
                    using (var stringWriter = new StringWriter(strBuilder))
                    {
                        xmlserializer.Serialize(stringWriter, communicationCardExists ? deviceOptionEthernetInfo : deviceEthernetInfo);
                    }
                    deviceIpInfoAttrib.ChangeFrom(this, strBuilder.ToString());
                    if (refreshIpInfoAttrb != null)
                    {
                        refreshIpInfoAttrb.ChangeFrom(this, !refreshIpInfoAttrb.AsBoolean());
                    }
                }
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Validates Upload.
        /// </summary>
        /// <param name="userCancelled">True when is cancelled to store this and abort</param>
        /// <returns></returns>
        private bool ValidateUpload(out bool userCancelled)
        {
            // Returns true without checks unless the Control Interface Plus flag is set; otherwise
            // the user's answer decides, and a cancel sets the out flag and returns false.
            userCancelled = false;
            bool result = false;

            if (kernel != null && kernel.IsControlInterfacePlus)
            {
                TypeOfDatasetChange uploadFileDataset = TypeOfDatasetChange.NoChange;
                TypeOfDatasetChange loadFileDataset = TypeOfDatasetChange.NoChange;

                // Option case
                if (communicationCardExists)
                {
                    // With a communication card, the option Ethernet file is uploaded first and
                    // validated with its encoder family and version "V1".
                    string[] optionFileInfo = GetAdvEthernetFilesInfo();
                    if ((optionFileInfo is not null) && optionFileInfo.Length >= 3)
                    {
                        string uploadFile = optionFileInfo[0];
                        string fileFamily = optionFileInfo[1];

                        if (!string.IsNullOrEmpty(uploadFile) && !string.IsNullOrEmpty(fileFamily))
                        {
                            byte[] file = UploadConfPackageFile(uploadFile);
                            if (file is not null)
                            {
                                uploadFileDataset = deviceParameterModel.ValidateFileContent(fileFamily, "V1", file, string.Empty);
                            }
                        }
                    }
                }

                // The embedded Config.eth is validated only when the option result shows no change
                // or only Ethernet parameter changes; if that file cannot be read, the method
                // returns true at once.
                if (uploadFileDataset == TypeOfDatasetChange.NoChange || uploadFileDataset == TypeOfDatasetChange.EthernetParameterChanges)
                {
                    byte[] file = UploadConfPackageFile("Proc:/Mod/Conf/1/ADV/IPCL/Config.eth");

                    string? fileFamily = null;
                    IParameter? parameter = deviceParameterModel.GetConfiguration("EtherNetFileRelatedParameters").GetParameter("Ethernet_Embedded_EncoderFile_Name");
                    if (parameter != null)
                    {
                        fileFamily = parameter.GetAttribute("Value").AsString();
                    }

                    if (file == null)
                    {
                        return true;
                    }
                    loadFileDataset = deviceParameterModel.ValidateFileContent(fileFamily, "V1", file, string.Empty);
                }

                // Combined Values
                loadFileDataset |= uploadFileDataset;
                // The flags of both results are combined before the user is asked, so one
                // confirmation covers every kind of change.
                userCancelled = !ValidateModification(loadFileDataset);
                result = !userCancelled;

            }
            else
            {
                return true;
            }

            return result;
        }

        /// <summary>
        ///  Return EthernetInfo for  both UploadFilePath,FileFamily and safety fies.
        /// </summary>
        private string[] GetAdvEthernetFilesInfo()
        {
            // Returns [upload path, encoder family, safety path], each path prefixed with
            // "Proc:/Mod"; ValidateUpload reads only the first two items.
            IConfiguration? configuration = deviceParameterModel.GetConfiguration("EtherNetFileRelatedParameters");
            string uploadFilePath = string.Empty;
            string fileFamily = string.Empty;
            string safetyFile = string.Empty;

            if (configuration != null)
            {
                IParameter? parameter = configuration.GetParameter("Ethernet_Option_EncoderFile_Name");
                if (parameter != null)
                {
                    fileFamily = parameter.GetAttribute("Value").AsString();
                }

                IParameter? param = configuration.GetParameter("Ethernet_Option_File_Path");
                if (param != null)
                {
                    uploadFilePath = param.GetAttribute("Value").AsString();
                }

                string fwVersion = "";
                IAttribute? fwParameter = systemDeviceBrick.ParametersManager.GetAttribute(FirmwareVersionPath);
                if (fwParameter is not null)
                {
                    fwVersion = fwParameter.AsString();
                }

                // Under downgraded communication, the listed firmware texts clear path and family,
                // which makes ValidateUpload skip the option file; any other firmware uses the
                // fixed UAP0 paths and the FileComOption family.
                if (DowngradedCom())
                {
                    if (fwVersion.Equals("V1.1IEXX") || fwVersion.Equals("V1.2IEXX") || fwVersion.Equals("V1.3IEXX") || fwVersion.Equals("V1.4IEXX") || fwVersion.Equals("V1.5IEXX")
                        || fwVersion.Equals("V1.6IEXX") || fwVersion.Equals("V1.7IEXX") || fwVersion.Equals("V1.8IEXX") || fwVersion.Equals("V1.9IEXX")
                        || fwVersion.Equals("V2.1IEXX") || fwVersion.Equals("V2.1IEXX") || fwVersion.Equals("V2.2IEXX") || fwVersion.Equals("V2.3IEXX")
                        || fwVersion.Equals("V3.1IEXX") || fwVersion.Equals("V3.2IEXX") || fwVersion.Equals("V3.3IEXX") || fwVersion.Equals("V3.4IEXX"))
                    {
                        uploadFilePath = string.Empty;
                        safetyFile = string.Empty;
                        fileFamily = string.Empty;
                    }
                    else
                    {
                        uploadFilePath = "/Conf/A/ADV/UAP0/Config.eth";
                        safetyFile = "/Conf/A/ADV/UAP0/Config.sig";
                        fileFamily = "FileComOption";
                    }
                }
                else
                {
                    // Without downgraded communication, path and family come from the model while
                    // the safety path is fixed.
                    safetyFile = "/Conf/A/ADV/UAP0/Config.sig";
                }
            }

            return ["Proc:/Mod" + uploadFilePath, fileFamily, "Proc:/Mod" + safetyFile];
        }

        /// <summary>
        /// Validates Modification.
        /// </summary>
        /// <param name="typeOfDatasetChange"></param>
        /// <returns></returns>
        private bool ValidateModification(TypeOfDatasetChange typeOfDatasetChange)
        {
            // No change passes without asking; otherwise the result is the bool returned by the
            // parameters manager's ValidatedModification service, and false when that service is
            // not registered or returns no bool.
            const string parametersManagerServicesServiceUniqueID = "ParametersManagerServices";
            bool valide = typeOfDatasetChange == TypeOfDatasetChange.NoChange;
            if (typeOfDatasetChange != TypeOfDatasetChange.NoChange)
            {
                if (kernel.ServicesManager.SynchronousServiceRegistered(parametersManagerServicesServiceUniqueID))
                {
                    object[] parameters = [PMServicesType.ValidatedModification, typeOfDatasetChange];
                    object[] output = kernel.ServicesManager.ExecuteInternalService(parametersManagerServicesServiceUniqueID, parameters);
                    if (output is not null && output.Length != 0 && output[0] is bool returnValue)
                    {
                        valide = returnValue;
                    }
                }
            }
            return valide;
        }

        #endregion Protected Methods
    }
}
