/*
 * Connects to the drive, reads two compatibility arrays through IdentificationTools (a drive-side
 * one and a device-side one) and compares them to build one CheckTopologyResponse with supported,
 * match and dynamic-update flags. DoExecute runs the whole check. With sub-devices, it either
 * tests the drive's VGP against the supported list (forward compatibility on) or sets the
 * downgraded and compatibility modes from indexes 7 and 8, and then scans selected indexes for
 * mismatches. Without sub-devices, only the VGP test runs. Failures lead to dialogs, a possible
 * factory reset and attribute updates, while success copies the safety module version and
 * password. The connection is opened once per run and closed in a finally block, and fields such
 * as syncAttribute, messages and the mismatch lists carry state from DoExecute into its helpers.
 */
using ArchitectureLayer.Services;
using RENLAVO.FM;
using RENLAVO.FM.Architecture;
using RENLAVO.SysDev.System;
using DriveTransportServices;
using GUILibraryInterfaces.DialogBox;
using ParametersManager.Architecture;
using ParametersManager.Valorizations.Attributes;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Threading;
using RENLAVO.SysDev.Architecture;

namespace BriraTix.Identification
{
    /// <summary>
    /// One instance keeps state in fields across calls: syncAttribute is only overwritten when the
    /// Synchronized attribute is found, so a later run can see the value left by an earlier one.
    /// </summary>
    [ArchitectureLayer.Architecture.Attributes.DefaultService(true)]
    class CheckPhysicalTopology : ArchitectureLayer.Services.SynchronousService
    {
        #region Constants

        /// <summary>
        /// Id of the service.
        /// </summary>
        private const string ServiceId = "CheckPhysicalTopology";
        /// <summary>
        /// Path of the attribute whose value is read as a List&lt;string&gt; of VGP numbers;
        /// TestListOfVgpSupported keeps only the largest parsable entry.
        /// </summary>
        private const string SUPPORTED_VGP = "MDL#Topology|CFG#System_Temp|CFG#Drive_Temp|PRM#Drive_Identification|ATB#Drive_VGP|PPT#SupportedValues";
        /// <summary>
        /// ForwardCompatibility Parrameter Path
        /// </summary>
        private const string ForwardCompatibility = "MDL#Environment|CFG#DeviceStates|PRM#ForwardCompatibility|ATB#value";
        /// <summary>
        /// PM that represents the extra data that a project can manage!
        /// </summary>
        private const string EXTRADATAPM = "FORTIS#SystemDeviceModule#SystemDeviceModule.CD.ExtraData.ParameterModel";

        /// <summary>
        /// DowngradedCom is a boolean flag: UpdateDeviceCompatibilityData resets it to false and
        /// sets it true for every firmware difference, and TestListOfVgpSupported sets it true when
        /// the drive is only supported in a downgraded way.
        /// </summary>
        private const string DOWNGRADEDCOMPATH = "MDL#Environment|CFG#States|CFG#AdditionnalStates|CFG#CommunicationMode|PRM#DowngradedCom|ATB#value";

        /// <summary>
        /// DowngradedMode receives one of the mode strings below: NONE on reset, then DRIVE_LESS,
        /// DOWNLOAD_ONLY or DRIVE_SUP.
        /// </summary>
        private const string DOWNGRADEDMODEPATH = "MDL#Environment|CFG#States|CFG#AdditionnalStates|CFG#CommunicationMode|PRM#DowngradedMode|ATB#value";

        /// <summary>
        /// CompatibilityMode receives NUTRAL on reset, then DRIVE_LESS, DRIVE_SUP,
        /// DEVICE_INCONSISTENT or DRIVE_INCONSISTENT.
        /// </summary>
        private const string COMPATIBILITYMODEPATH = "MDL#Environment|CFG#States|CFG#AdditionnalStates|CFG#CommunicationMode|PRM#CompatibilityMode|ATB#value";

        /// <summary>
        /// String values written into the DowngradedMode attribute; _DRIVE_SUP_MODE is also written
        /// into CompatibilityMode.
        /// </summary>
        private const string _DRIVE_LESS_MODE = "DRIVE_LESS";

        private const string _DOWNLOAD_ONLY_MODE = "DOWNLOAD_ONLY";

        private const string _DRIVE_SUP_MODE = "DRIVE_SUP";

        private const string _NONE_MODE = "NONE";

        /// <summary>
        /// String values written into the CompatibilityMode attribute.
        /// </summary>
        private const string _NUTRAL_CMPT_MODE = "NUTRAL";

        private const string _DRIVE_SUPR_CMPT_MODE = "DRIVE_SUP";

        private const string _DRIVE_LESS_CMPT_MODE = "DRIVE_LESS";

        private const string _DRIVE_INCONST_CMPT_MODE = "DRIVE_INCONSISTENT";

        private const string _DEVICE_INCONST_CMPT_MODE = "DEVICE_INCONSISTENT";

        /// <summary>
        /// Only checked for presence: DoExecute runs UpdateDynamicModule only when this attribute
        /// exists.
        /// </summary>
        private const string CurrentOperation = "MDL#Environment|CFG#States|CFG#ApplicativeStates|PRM#CurrentOperation|ATB#value";

        /// <summary>
        /// Read into syncAttribute; UpdateDynamicModule refuses an accepted topology change when
        /// its string value is "YES".
        /// </summary>
        private const string SynchronizedAttributeParametersManagerPath = "MDL#Environment|CFG#States|CFG#ApplicativeStates|PRM#Synchronized|ATB#value";
        /// <summary>
        /// Firmware attributes in the Temp (project) and Current (display) topology; DoExecute and
        /// UpdateFirmwareVersionToProject copy firmware strings between them.
        /// </summary>
        private const string DRIVE_FIRMWARE = "MDL#Topology|CFG#System_Temp|CFG#Drive_Temp|PRM#Drive_Identification|ATB#Drive_DriveFirmware";
        private const string PROJECT_FIRMWARE = "MDL#Topology|CFG#System_Temp|CFG#Drive_Temp|PRM#Drive_Identification|ATB#Drive_Firmware Version";
        private const string DRIVE_FIRMWARE_DISPLAY = "MDL#Topology|CFG#System_Current|CFG#Drive_Current|PRM#Drive_Identification|ATB#Drive_Firmware Version";
        private const string DRIVE_FAMILY = "MDL#Topology|CFG#System_Temp|CFG#Drive_Temp|PRM#Drive_Identification|ATB#Drive_Family";
        /// <summary>
        /// Drive parameter addresses used with the ReadParamsNonCons and WriteParamsNonCons
        /// communication services.
        /// </summary>
        private const ushort CMI_PARM_ADD = 8504;
        private const ushort VFDC_PARM_ADD = 3060;
        private const ushort KFRR_PARM_ADD = 9636;
        private const ushort FCS_PARM_ADD = 8002;
        /// <summary>
        /// FirmwareCompatibility takes 0, 1 or 2: 2 and 1 come from TestDeviceVgp, and 0 clears it
        /// when the user declines a topology change.
        /// </summary>
        private const string FIRMWARE_COMPATIBILTY = "MDL#Environment|CFG#States|CFG#AdditionnalStates|CFG#CommunicationMode|PRM#FirmwareCompatibility|ATB#value";
        private const string APMLSTD = "APMLStandard";
        /// <summary>
        /// Set by DoExecute before UpdateDynamicModule is called and read there, so that call order
        /// must be kept.
        /// </summary>
        private ParametersManager.Valorizations.Attributes.IAttribute syncAttribute;
        /// <summary>
        /// Suffix tested by GetFirmwareRemovingShadow before it strips "_Shadow" from a firmware
        /// version.
        /// </summary>
        private const string ShadowFamily = "Shadow";
        /// <summary>
        /// Read through the parameterManagerPort of the EXTRADATAPM brick; while it is false, any
        /// compared mismatch aborts the check.
        /// </summary>
        private const string APM_REGISTRATION_STARTED = "MDL#Environment|CFG#States|CFG#ApplicativeStates|ATB#ApmRegistrationStarted";
        #endregion
        #region Fields

        /// <summary>
        /// The device brick name.
        /// </summary>
        private readonly RENLAVO.SysDev.Architecture.SystemDeviceBrick _systemDevice;

        /// <summary>
        /// Same object as _systemDevice, but kept even when the owner is not a SystemDeviceBrick.
        /// </summary>
        private readonly RENLAVO.SysDev.Architecture.IDeviceBrick _deviceBrick;

        /// <summary>
        /// Helper used to read and update the identification data of the device.
        /// </summary>
        private IdentificationTools identificationTools;


        /// <summary>
        ///  The list of the drive data like VGP, CNT etc. in the project
        /// </summary>
        private List<string[]> projectMismatchData;
        /// <summary>
        ///  The list of the data in the device like VGP, CNT etc.
        /// </summary>
        private List<string[]> driveMismatchData;
        /// <summary>
        /// IsVGPCompatible reads only the entries at positions 1 and 2 of this list.
        /// </summary>
        private List<string> UncompatibleVGPs = new List<string> { "0", "1", "2" };

        /// <summary>
        /// variable for rated voltage in project
        /// </summary>
        private ushort uDTMRatedVoltage;
        /// <summary>
        ///  variable for rated voltage in device
        /// </summary>
        private ushort uDeviceRatedVoltage;
        /// <summary>
        /// Style passed with the message list to the CompatHyperlinkConfirmationId dialog.
        /// </summary>
        DialogBoxUtility.DialogBoxStyle dialogBoxButtonStyle;
        /// <summary>
        /// One list shared by every PrepeareMessage call; it is cleared and refilled with title
        /// then text each time.
        /// </summary>
        IList<string> messages = new List<string>();

        /// <summary>
        /// Reference Information
        /// </summary>
        Dictionary<ushort, List<string>> referenceInfo = new Dictionary<ushort, List<string>>{
            {14,new List<string>(){"PWT", "Power Type of Product"}},
            {13, new List<string>(){  "PWVU","Specific Reference Check"}},
            { 22,new List<string>(){"OCCT", "Option Cabniet IO Card Type"}},
            {9,new List<string>(){"C1CT", "Card 1 Card Type"}}};
        #endregion

        #region Constructors

        /// <summary>
        /// Constructor.
        /// </summary>
        /// <param name="serviceOwner">IDeviceBrick serviceOwner</param>
        public CheckPhysicalTopology(RENLAVO.SysDev.Architecture.IDeviceBrick serviceOwner)
            : base(ServiceId, serviceOwner)
        {
            // The as-cast yields null when the owner is another brick type; DoExecute casts this
            // field to DeviceBrick as its first step.
            _systemDevice = serviceOwner as RENLAVO.SysDev.Architecture.SystemDeviceBrick;
            _deviceBrick = serviceOwner;
            identificationTools = new IdentificationTools(_deviceBrick);
        }
        #endregion

        #region Private Methods
        /// <summary>
        /// Fonction that checks the physical topology of the connected drive against the project
        /// </summary>
        /// <param name="arguments">an array of arguments</param>
        /// <returns>An array holding the check topology response</returns>
        protected override object[] DoExecute(params object[] arguments)
        {
            bool res = true;
            // Set through TestCompatibilityData when a power type or card index (0x0e, 0x16, 0x09)
            // differs; it steers the failure path to the inconsistency dialogs.
            bool isIncompatibilityFromUserDialog = false;
            // Set through TestCompatibilityData when any other compared index differs; it becomes
            // the showUserChoice argument of UpdateDynamicModule.
            bool isIncompatibilityDataUpadted = false;
            // Holds the result of TestListOfVgpSupported, or stays true when that test is not run,
            // for example when reading data already failed.
            bool isFirmwareIncompatible = true;
            bool isDynamicTopologySupported = false;
            bool isDynamicTopologyDone = false;
            bool isMisMatchUpdated = false; ;
            #region WCAL,PWT,CNT,PWVU

            RENLAVO.SysDev.System.CheckTopologyResponse checkTopologyResponse = new RENLAVO.SysDev.System.CheckTopologyResponse();
            // Preallocated, but GetDriveCompatData and GetDeviceCompatData replace these arrays
            // with whatever IdentificationTools returns.
            UInt16[] DriveCompatData = new UInt16[25];
            UInt16[] DeviceCompatData = new UInt16[25];

            // In device recovery mode, the drive is not contacted and the response reports
            // supported, no match and no dynamic update.
            ParametersManager.Valorizations.Attributes.IAttribute mediumParamOverCANescommType
                = ((RENLAVO.SysDev.Architecture.DeviceBrick)_systemDevice).ExtraDataParametersManager.GetAttribute("MDL#Environment|CFG#ApplicativeStates|ATB#DeviceRecoveryMode");

            if (mediumParamOverCANescommType.AsBoolean() == true)
            {
                checkTopologyResponse.TopologySupported = res;
                checkTopologyResponse.TopologyMatch = isMisMatchUpdated;
                checkTopologyResponse.DynamicTopologyUpdateRequired = isDynamicTopologySupported;
                return new object[] { checkTopologyResponse };
            }

            // When there is no protocols manager or no active protocol, the whole check is skipped
            // and the defaults (supported, no match) are returned.
            if (this._deviceBrick.ProtocolsManager != null && this._deviceBrick.ProtocolsManager.GetActiveProtocol() != null)
            {
                // A null from Connect means no connection, so an error is notified and res becomes
                // false.
                if (this._deviceBrick.ProtocolsManager.Connect() != null)
                {
                    try
                    {

                        // Fails when the drive data is null or shorter than 22 entries; res then
                        // stays false for the rest of the run.
                        res = GetDriveCompatData(ref DriveCompatData);
                        if (this._deviceBrick.SubDevices.Count != 0)
                        {
                            foreach (RENLAVO.SysDev.Architecture.IDeviceBrick item in this._deviceBrick.SubDevices.Values)
                            {
                                RENLAVO.SysDev.Architecture.DeviceBrick subDevice = (RENLAVO.SysDev.Architecture.DeviceBrick)item;
                                // res carries over between iterations, so a false value left by
                                // one sub-device makes the next pass reach the early return below.
                                res = res && GetDeviceCompatData(ref DeviceCompatData);

                                //Checking forward compatibility applicable or not
                                {
                                    // When the ForwardCompatibility attribute is missing, neither
                                    // the VGP test nor the mode update runs and only the mismatch
                                    // scan follows.
                                    ParametersManager.Valorizations.Attributes.IAttribute forwardCompatibility = kernel.ElementsProvider.GetElement<ParametersManager.Architecture.ParametersManagerBrick>(EXTRADATAPM).GetElement(ForwardCompatibility) as ParametersManager.Valorizations.Attributes.IAttribute;

                                    if (forwardCompatibility != null)
                                    {
                                        if (forwardCompatibility.AsBoolean())
                                        {
                                            // When res is already false, the || skips
                                            // TestListOfVgpSupported and leaves
                                            // isFirmwareIncompatible true.
                                            isFirmwareIncompatible = !res || TestListOfVgpSupported(DriveCompatData);
                                            res &= isFirmwareIncompatible;
                                        }
                                        else
                                        {
                                            // UpdateDeviceCompatibilityData sets the downgraded
                                            // and compatibility modes and fails only on an
                                            // inconsistency outside PS3FDT.
                                            res = res && UpdateDeviceCompatibilityData(DeviceCompatData, DriveCompatData);
                                        }
                                    }
                                }

                                // TestCompatibilityData returns false only when a mismatch is
                                // found before APM registration started; it has already shown a
                                // message in that case.
                                res = res && TestCompatibilityData(DeviceCompatData, DriveCompatData, ref isIncompatibilityFromUserDialog, ref isIncompatibilityDataUpadted);
                                // Any failure at this point ends the run as unsupported. The
                                // finally block still disconnects.
                                if (!res)
                                {
                                    checkTopologyResponse.TopologySupported = false;
                                    checkTopologyResponse.TopologyMatch = false;
                                    checkTopologyResponse.DynamicTopologyUpdateRequired = false;
                                    return new object[] { checkTopologyResponse };
                                }
                                // A choice mismatch leaves TopologyMatch false and res false,
                                // which sends control to the failure branch below. For example,
                                // only index 0x0b differing after APM registration gives
                                // isIncompatibilityDataUpadted true, so res becomes false.
                                isDynamicTopologySupported = isMisMatchUpdated = !isIncompatibilityDataUpadted;
                                res = isMisMatchUpdated;
                            }
                        }
                        else
                        {
                            // Without sub-devices there is no mismatch scan, so only a read
                            // failure or a failed VGP test can clear res.
                            isFirmwareIncompatible = !res || TestListOfVgpSupported(DriveCompatData);
                            res = res && isFirmwareIncompatible;
                        }

                        // This branch runs only when the check failed and the
                        // VGP test did not fail. Otherwise the success path
                        // updates the safety module version and the safety password.
                        if (!res && isFirmwareIncompatible)
                        {

                            bool isMajorMisMatch = false;
                            ParametersManager.Valorizations.Attributes.IAttribute currentOperationAttribute = null;

                            ParametersManager.Architecture.ParametersManagerBrick ActualData = kernel.ElementsProvider.GetElement<ParametersManager.Architecture.ParametersManagerBrick>(EXTRADATAPM);
                            ParametersManager.Valorizations.Attributes.IAttribute current = ActualData.GetElement(CurrentOperation) as ParametersManager.Valorizations.Attributes.IAttribute; ;
                            if (current != null)
                            {
                                currentOperationAttribute = current;
                            }
                            // Stored in the syncAttribute field only when found, for use inside
                            // UpdateDynamicModule.
                            ParametersManager.Valorizations.Attributes.IAttribute sync = ActualData.GetElement(SynchronizedAttributeParametersManagerPath) as ParametersManager.Valorizations.Attributes.IAttribute;
                            if (sync != null)
                            {
                                syncAttribute = sync;
                            }
                            // The dynamic-module update needs a current-operation attribute, drive
                            // data and an initialized topology. It is skipped when a power type or card
                            // difference was found, since those go to the inconsistency dialogs
                            // instead.
                            if (currentOperationAttribute != null && DriveCompatData != null && _systemDevice.IsTopologyInitialized && !isIncompatibilityFromUserDialog)
                            {
                                // Both arms pass the value of isIncompatibilityDataUpadted,
                                // because isDynamicTopologySupported is always its negation here.
                                // With false, UpdateDynamicModule shows no dialog and returns
                                // true.
                                isMajorMisMatch = !isDynamicTopologySupported ? UpdateDynamicModule(isIncompatibilityDataUpadted, DriveCompatData, ref isDynamicTopologyDone) : UpdateDynamicModule(false, DriveCompatData, ref isDynamicTopologyDone);

                            }
                            // A true result of UpdateDynamicModule turns the run into supported.
                            // The inconsistency path below needs a card or power-type mismatch
                            // together with a choice mismatch found earlier in the scan.
                            if (!isIncompatibilityFromUserDialog && isMajorMisMatch)
                            {
                                res = true;

                            }
                            else
                            {
                                if (isIncompatibilityFromUserDialog)
                                {
                                    // Fills projectMismatchData and driveMismatchData; the device
                                    // array is passed as the first, DTM-named argument.
                                    GetInCompatibilityData(DeviceCompatData, DriveCompatData);

                                    ushort C1CTindex = 9;
                                    // Special case: the only listed mismatch is C1CT (index 9) and
                                    // the drive reports 0x694C. The user may then accept writing
                                    // that value into the RAM model.
                                    if (projectMismatchData.Count == 1 && DeviceCompatData[C1CTindex] != DriveCompatData[C1CTindex] && DriveCompatData[C1CTindex] == 0x694C)
                                    {

                                        CultureInfo uiculture = kernel.ServicesManager.GetUICulture();
                                        if (uiculture != null)
                                        {
                                            Properties.Resources.Culture = uiculture;

                                        }
                                        if ((_deviceBrick as RENLAVO.SysDev.Architecture.DeviceBrick)?.functionManager.DisplayMessageDialogBox(new MsgConf(MsgIco.MsgWarning, MsgStyle.MsgYesNo, MsgBt.MsgNo, Properties.Resources.COMMAND_DISCONNECT_SAFETY_DIALOGBOX_TITLE),
                                            new List<string>() { Properties.Resources.Message_C1CTMismatch }) == MsgBt.MsgYes)
                                        {
                                            // Accepting the dialog writes the drive's C1CT value
                                            // into the model and makes the run supported.
                                            identificationTools.UpdateValueInModel("C1CT", 0x694C, "MDL#DeviceParameters|CFG#RAM|");
                                            res = true;

                                        }
                                    }
                                    else
                                    {

                                        (_deviceBrick as RENLAVO.SysDev.Architecture.DeviceBrick)?.functionManager
                                            .DisplayComplexDialogBox("InconsistentTopology", new object[] { projectMismatchData, driveMismatchData });
                                    }
                                }

                                // Runs after either dialog: both the Temp and Current drive
                                // firmware attributes receive the project topology's firmware
                                // version.
                                if (identificationTools != null)
                                {
                                    TopologyInfo projectTopologyInfo = identificationTools.GetProjectTopologyInfo();
                                    // Create link to Drive firmware : MDL#Topology|CFG#System_Temp|CFG#Drive_Temp|PRM#Drive_Identification|ATB#Drive_DriveFirmware
                                    ParametersManager.Valorizations.Attributes.IAttribute driveFirmware = _deviceBrick.ParametersManager.GetAttribute(DRIVE_FIRMWARE);
                                    ParametersManager.Valorizations.Attributes.IAttribute driveFirmwareDisplay = _deviceBrick.ParametersManager.GetAttribute(DRIVE_FIRMWARE_DISPLAY);

                                    // Update drive firmware : MDL#Topology|CFG#System_Temp|CFG#Drive_Temp|PRM#Drive_Identification|ATB#Drive_DriveFirmware
                                    if (driveFirmware != null)
                                    {
                                        driveFirmware.ChangeFrom(this, projectTopologyInfo.FirmwareVersion, true);
                                    }

                                    // Update drive firmware : MDL#Topology|CFG#System_Current|CFG#Drive_Current|PRM#Drive_Identification|ATB#Drive_Firmware Version
                                    if (driveFirmwareDisplay != null)
                                    {
                                        driveFirmwareDisplay.ChangeFrom(this, projectTopologyInfo.FirmwareVersion, true);
                                    }
                                }
                            }
                        }
                        else
                        {
                            // Safety module version and password are copied from the drive data
                            // only when the check passed or the VGP test
                            // failed.
                            UpdateSafetyModuleVersion(DriveCompatData);
                            // Password is updated after the safety module version, both from the
                            // same drive array.
                            UpdateSafetyPassword(DriveCompatData);
                        }

                    }
                    finally
                    {
                        // Closes the connection on every path after a successful Connect,
                        // including the early return and exceptions.
                        this._deviceBrick.ProtocolsManager.Disconnect();
                    }
                }
                else
                {
                    res = false;
                    kernel.ServicesManager.NotifyError(ArchitectureLayer.Services.ErrorLevel.Error, Properties.Resources.DEFAULT_CONNEXION);
                }

            }

            // TopologyMatch is true only when the sub-device scan found no choice mismatch;
            // DynamicTopologyUpdateRequired comes from the UpdateDynamicModule dialogs.
            checkTopologyResponse.TopologySupported = res;
            checkTopologyResponse.TopologyMatch = isMisMatchUpdated;
            checkTopologyResponse.DynamicTopologyUpdateRequired = isDynamicTopologyDone;

            return new object[] { checkTopologyResponse };

            #endregion

        }

        /// <summary>
        /// Updates the safety password in the model from the drive compatibility data
        /// </summary>
        /// <param name="driveCompatData"></param>
        private void UpdateSafetyPassword(ushort[] driveCompatData)
        {
            identificationTools.UpdatePasswordInModel(driveCompatData);
        }

        /// <summary>
        /// Updates the safety module version in the model from the drive compatibility data
        /// </summary>
        /// <param name="driveCompatData"></param>
        private void UpdateSafetyModuleVersion(ushort[] driveCompatData)
        {
            identificationTools.UpdateSafetyModuleVersion(driveCompatData);
        }

        /// <summary>
        /// The function checks if VGP is supported or not.
        /// The VGP list is accquired from the drive.
        /// </summary>
        /// <param name="driveCompatData">Drive compatibility data</param>
        /// <returns>True if drive vgp is supported else false</returns>
        private bool TestListOfVgpSupported(ushort[] driveCompatData)
        {
            // Returns true when the largest supported VGP reaches index 7 or index 8 of the drive
            // data, or when the user accepts a successful factory reset.
            bool res = false;
            UInt16 vgp = 0;
            // Without a device brick or list attribute, vgp stays 0 and only a drive value of 0 at
            // index 7 or 8 passes.
            if (this._deviceBrick != null)
            {
                ParametersManager.Valorizations.Attributes.IAttribute listOfVgpValues = this._deviceBrick.ParametersManager.GetAttribute(SUPPORTED_VGP);
                if (listOfVgpValues != null)
                {
                    foreach (string vgpValue in listOfVgpValues.AsObject() as List<string>)
                    {
                        UInt16 temp;
                        // Entries that fail to parse count as 0, so they never raise the maximum;
                        // for example, {"10","x","12"} gives vgp 12.
                        UInt16.TryParse(vgpValue, out temp);
                        if (temp > vgp)
                        {
                            vgp = temp;
                        }
                    }
                }
            }
            // Example: vgp 12 against index 7 = 12 passes directly; against index 7 = 14 and index
            // 8 = 11, it passes in downgraded DRIVE_SUP mode.
            if (vgp >= driveCompatData[7])
            {
                res = true;
            }

            else
            {
                ParametersManager.Architecture.ParametersManagerBrick ActualData = kernel.ElementsProvider.GetElement<ParametersManager.Architecture.ParametersManagerBrick>(EXTRADATAPM);
                if (vgp >= driveCompatData[8])
                {
                    res = true;

                    if (ActualData != null)
                    {
                        // Downgraded communication is switched on and the mode is set to DRIVE_SUP
                        // when only index 8 is reached.
                        ParametersManager.Valorizations.Attributes.IAttribute downgradedCom = ActualData.GetElement(DOWNGRADEDCOMPATH) as ParametersManager.Valorizations.Attributes.IAttribute; ;

                        if (downgradedCom != null)
                        {
                            if (downgradedCom != null)
                            {
                                downgradedCom.ChangeFrom(this, true);
                            }
                        }
                        ParametersManager.Valorizations.Attributes.IAttribute downgradedMode = ActualData.GetElement(DOWNGRADEDMODEPATH) as ParametersManager.Valorizations.Attributes.IAttribute; ;

                        if (downgradedMode != null)
                        {
                            if (downgradedMode != null)
                            {
                                downgradedMode.ChangeFromString(this, _DRIVE_SUP_MODE);
                            }
                        }
                    }
                }
                else
                {
                    // Below both indexes, the user is asked through the UpwardCompError dialog;
                    // any other result than Ok leaves res false.
                    object[] result = (_deviceBrick as RENLAVO.SysDev.Architecture.DeviceBrick)?.functionManager?.DisplayComplexDialogBoxNoBorder("UpwardCompError",
                         new object[] { Properties.Resources.MessageDriveFirmware,Properties.Resources.CompatibilityErrorMessage, Properties.Resources.Warning_New });

                    if (result != null && (DialogBoxResult)result[0] == DialogBoxResult.Ok)
                    {
                        // Writes the factory-settings command, waits four seconds and returns true
                        // only when every write status is OK.
                        res = ResetFCS();

                        if (res)
                        {

                            if (ActualData != null)
                            {
                                ParametersManager.Valorizations.Attributes.IAttribute downgradedCom = null;
                                ParametersManager.Valorizations.Attributes.IAttribute temp = ActualData.GetElement(DOWNGRADEDCOMPATH) as ParametersManager.Valorizations.Attributes.IAttribute; ;
                                if (temp != null)
                                {
                                    downgradedCom = temp;
                                }
                                if (downgradedCom != null)
                                {
                                    downgradedCom.ChangeFrom(this, true);
                                }
                                ParametersManager.Valorizations.Attributes.IAttribute downgradedMode = null;
                                ParametersManager.Valorizations.Attributes.IAttribute temp2 = ActualData.GetElement(DOWNGRADEDMODEPATH) as ParametersManager.Valorizations.Attributes.IAttribute; ;
                                if (temp2 != null)
                                {
                                    downgradedMode = temp2;
                                }
                                if (downgradedMode != null)
                                {

                                    downgradedMode.ChangeFromString(this, _DRIVE_SUP_MODE);
                                }
                            }

                            // A failed VFDC read returns 0, and an unsigned vgp is never below 0,
                            // so the AEMC write is then skipped.
                            if (vgp < GetVfdcValueFromDrive())
                            {
                                try
                                {
                                    // The write result replaces res, so a failed write makes the
                                    // whole VGP test fail; exceptions leave res as set by
                                    // ResetFCS.
                                    if (driveCompatData[7] >= 12)
                                    {
                                        res = WriteAemcValue();
                                    }

                                }
                                catch (Exception)
                                {

                                }

                            }
                        }

                    }
                }
            }

            return res;
        }

        /// <summary>
        /// Function to update device compatibility data
        /// </summary>
        /// <param name="deviceCompatData">Device Compatibility Data</param>
        /// <param name="driveCompatData">Drive Compatibility Data</param>
        /// <returns>True if successfully Updated else false</returns>
        private bool UpdateDeviceCompatibilityData(ushort[] deviceCompatData, ushort[] driveCompatData)
        {
            ParametersManager.Valorizations.Attributes.IAttribute downgradedCom = null;
            ParametersManager.Valorizations.Attributes.IAttribute downgradedMode = null;
            ParametersManager.Valorizations.Attributes.IAttribute compatibilityMode = null;
            bool res = true;
            ParametersManager.Architecture.ParametersManagerBrick ActualData = kernel.ElementsProvider.GetElement<ParametersManager.Architecture.ParametersManagerBrick>(EXTRADATAPM);
            // All three attributes are first reset (false, NONE, NUTRAL), so equal values at index
            // 7 leave them reset and the method returns true.
            ParametersManager.Valorizations.Attributes.IAttribute temp = ActualData.GetElement(DOWNGRADEDCOMPATH) as ParametersManager.Valorizations.Attributes.IAttribute;
            if (temp != null)
            {
                downgradedCom = temp;
                downgradedCom.ChangeFrom(this, false);

            }
            ParametersManager.Valorizations.Attributes.IAttribute temp2 = ActualData.GetElement(DOWNGRADEDMODEPATH) as ParametersManager.Valorizations.Attributes.IAttribute;
            if (temp2 != null)
            {
                downgradedMode = temp2;
                downgradedMode.ChangeFromString(this, _NONE_MODE);
            }
            ParametersManager.Valorizations.Attributes.IAttribute temp3 = ActualData.GetElement(COMPATIBILITYMODEPATH) as ParametersManager.Valorizations.Attributes.IAttribute;
            if (temp3 != null)
            {
                compatibilityMode = temp3;
                compatibilityMode.ChangeFromString(this, _NUTRAL_CMPT_MODE);
            }

            // Device index 7 above drive index 7: DRIVE_LESS. Example: device 14 and drive 12 give
            // DRIVE_LESS, and a device index 8 of 13 (above 12) also marks DEVICE_INCONSISTENT.
            if (deviceCompatData[7] > driveCompatData[7])
            {
                if (downgradedCom != null)
                {
                    downgradedCom.ChangeFrom(this, true, true);
                }
                if (downgradedMode != null)
                {
                    downgradedMode.ChangeFromString(this, _DRIVE_LESS_MODE, true);
                }
                if (compatibilityMode != null)
                {
                    compatibilityMode.ChangeFromString(this, _DRIVE_LESS_CMPT_MODE, true);
                }

                if (deviceCompatData[8] > driveCompatData[7])
                {
                    if (compatibilityMode != null)
                    {
                        compatibilityMode.ChangeFromString(this, _DEVICE_INCONST_CMPT_MODE, true);

                    }
                    // The inconsistency only fails the check, and shows the message, when a system
                    // device exists and is not PS3FDT.
                    if (_systemDevice != null && !_systemDevice.IsPS3FDT())
                    {
                        res = false;
                        PrepeareMessage(Properties.Resources.FWC_STMT_TITLE, Properties.Resources.DEVICE_INCONSISTENCY);

                    }
                }
            }
            else if (deviceCompatData[7] < driveCompatData[8])
            {
                // Device index 7 below drive index 8: DOWNLOAD_ONLY. Example: device 8 with drive
                // 12/9 gives DOWNLOAD_ONLY, and since 12 > 8 it is also DRIVE_INCONSISTENT.
                if (downgradedCom != null)
                {
                    downgradedCom.ChangeFrom(this, true, true);
                }
                if (downgradedMode != null)
                {
                    downgradedMode.ChangeFromString(this, _DOWNLOAD_ONLY_MODE, true);

                }
                if (driveCompatData[7] > deviceCompatData[7])
                {
                    if (compatibilityMode != null)
                    {
                        compatibilityMode.ChangeFromString(this, _DRIVE_INCONST_CMPT_MODE, true);
                    }
                    if (_systemDevice != null && !_systemDevice.IsPS3FDT())
                    {
                        res = false;
                        PrepeareMessage(Properties.Resources.FWC_STMT_TITLE, Properties.Resources.DRIVE_INCONSISTENCY);
                    }
                }
            }
            else if ((deviceCompatData[7] < driveCompatData[7]) && (deviceCompatData[7] >= driveCompatData[8]))
            {
                // Device index 7 between drive index 8 and drive index 7, for example device 10
                // with drive 12/9: DRIVE_SUP in both mode attributes and no failure.
                if (downgradedCom != null)
                {
                    downgradedCom.ChangeFrom(this, true, true);
                }
                if (downgradedMode != null)
                {
                    downgradedMode.ChangeFromString(this, _DRIVE_SUP_MODE, true);

                }
                if (compatibilityMode != null)
                {
                    compatibilityMode.ChangeFromString(this, _DRIVE_SUP_MODE, true);
                }
            }
            return res;

        }

        /// <summary>
        /// Function to prepeare messadge formate
        /// </summary>
        /// <param name="heading"></param>
        /// <param name="message"></param>
        private void PrepeareMessage(string heading, string message)
        {
            // The shared list is cleared first, so only this title and text reach the dialog.
            messages?.Clear();
            messages?.Add(heading);
            messages?.Add(message);
            dialogBoxButtonStyle = DialogBoxUtility.DialogBoxStyle.OK;
            // The modal result is ignored; callers use this only to inform the user.
            DisplayModalDialogBox("CompatHyperlinkConfirmationId", true, new object[] { messages, dialogBoxButtonStyle });
        }

        /// <summary>
        /// Function to display modal dialog box
        /// </summary>
        /// <param name="panelId"></param>
        /// <param name="showBorder"></param>
        /// <param name="userData"></param>
        /// <returns></returns>
        private int DisplayModalDialogBox(string panelId, bool showBorder, params object[] userData)
        {
            // Returns 0 when no FunctionsManagerBrick exists or the dialog returns null; otherwise
            // the first result element cast to int.
            int dialogBoxModalResult = 0;
            IList<FunctionsManagerBrick> functionsManagerList = kernel.ElementsProvider.GetElements<FunctionsManagerBrick>();

            if (functionsManagerList != null && functionsManagerList.Count > 0)
            {
                // Uses the first FunctionsManagerBrick from the kernel, not the functionManager of
                // this device brick.
                FunctionsManagerBrick functionsManager = functionsManagerList[0];

                object[] result;
                if (!showBorder)
                {
                    result = functionsManager?.DisplayComplexDialogBoxNoBorder(panelId, userData);
                }
                else
                {
                    result = functionsManager?.DisplayComplexDialogBox(panelId, userData);
                }

                if (result != null)
                    dialogBoxModalResult = (int)result[0];

            }

            return dialogBoxModalResult;
        }
        /// <summary>
        /// Function to get vfdcValue from drive
        /// </summary>
        /// <returns></returns>
        private ushort GetVfdcValueFromDrive()
        {
            // Returns 0 unless the read succeeds with a two-element response whose first element
            // is true.
            ushort vfdcValue = 0;
            object[] parameter = { VFDC_PARM_ADD };
            object[] res = this._deviceBrick.ProtocolsManager.ExecuteCommunicationService("ReadParamsNonCons", parameter);

            if (res != null && res.Length == 2 && res[0] is bool &&
               (bool)res[0])
            {
                //  case : OK
                DriveTransportTypes.ReadParamResult[] results = (DriveTransportTypes.ReadParamResult[])res[1];

                if (results != null)
                {
                    //Result value for VFDC
                    vfdcValue = (ushort)results[0].value;
                }

            }
            return vfdcValue;
        }

        /// <summary>
        /// Function to write AEMC value
        /// </summary>
        /// <returns></returns>
        private bool WriteAemcValue()
        {
            bool result = false;

            // Both parameters are written in one WriteParamsNonCons call: KFRR as REAL32 0 and CMI
            // as BYTE 2.
            Dictionary<ushort, DriveTransportTypes.WriteParamArgs> parameters2 = new Dictionary<ushort, DriveTransportTypes.WriteParamArgs>
            {
                { KFRR_PARM_ADD  , new DriveTransportTypes.WriteParamArgs()
                    { type = DriveTransportTypes.eType.REAL32, value = 0 } }
            };
            parameters2.Add(CMI_PARM_ADD, new DriveTransportTypes.WriteParamArgs()
            { type = DriveTransportTypes.eType.BYTE, value = 2 });


            try
            {
                // When the protocol is in timeout, nothing is written and the method returns
                // false.
                if (_deviceBrick != null && !_deviceBrick.ProtocolsManager.IsInTimeout())
                {
                    object[] res = _deviceBrick.ProtocolsManager.ExecuteCommunicationService(
                        "WriteParamsNonCons", new object[] { parameters2 });

                    if (res != null && res.Length == 2 && res[0] is bool && (res[1] is DriveTransportTypes.eReadWriteParam[]))
                    {
                        DriveTransportTypes.eReadWriteParam[] results = (DriveTransportTypes.eReadWriteParam[])res[1];

                        // The overall flag is ANDed with each per-parameter status, so one non-OK
                        // status gives false; an empty status array keeps the overall flag.
                        result = (bool)res[0];
                        for (int i = 0; i < results.Length; i++)
                        {
                            bool res1 = results[i] == DriveTransportTypes.eReadWriteParam.OK;
                            result &= res1;
                        }
                    }
                }

            }
            catch (Exception)
            {

            }
            return result;
        }

        /// <summary>
        /// Function to check drive firmware is in listed UncompatibleVGP
        /// </summary>
        /// <param name="dtmVGP"></param>
        /// <param name="deviceVGP"></param>
        /// <returns></returns>
        private bool IsVGPCompatible(string dtmVGP, string deviceVGP)
        {
            // Equal strings are compatible; different strings are compatible only for the pair "1"
            // and "2" in that order. For example, ("2","1") gives false.
            bool res = false;
            if (dtmVGP != deviceVGP)
            {
                if (dtmVGP == UncompatibleVGPs[1] && deviceVGP == UncompatibleVGPs[2])
                {
                    res = true;
                }
            }
            else
            {
                res = true;
            }
            return res;
        }

        /// <summary>
        /// Reset to factory settings
        /// </summary>
        private bool ResetFCS()
        {
            bool res = false;
            // The value 0x40 is written as UINT16 to the FCS address while the protocol lock is
            // held.
            Dictionary<ushort, DriveTransportTypes.WriteParamArgs> parameters2 = new Dictionary<ushort, DriveTransportTypes.WriteParamArgs>
            {
                { FCS_PARM_ADD  , new DriveTransportTypes.WriteParamArgs()
                    { type = DriveTransportTypes.eType.UINT16, value = (ushort)0x40 } }
            };
            // If the lock cannot be taken, the method returns false without notifying an error.
            if (this._deviceBrick.ProtocolsManager != null && this._deviceBrick.ProtocolsManager.LockProtocol())
            {
                try
                {
                    object[] result = this._deviceBrick.ProtocolsManager.ExecuteCommunicationService(
                        "WriteParamsNonCons", new object[] { parameters2 });

                    if (result != null && result.Length == 2 && result[0] is bool && (result[1] is DriveTransportTypes.eReadWriteParam[]))
                    {
                        DriveTransportTypes.eReadWriteParam[] results = (DriveTransportTypes.eReadWriteParam[])result[1];

                        // Success needs the overall flag and every per-parameter status to be OK;
                        // the wait runs even when a status failed.
                        bool fcsResult = (bool)result[0];
                        foreach (DriveTransportTypes.eReadWriteParam value in results)
                        {
                            fcsResult &= (value == DriveTransportTypes.eReadWriteParam.OK);
                        }
                        res = fcsResult;
                        //Sleeping for 4 sec as the drive needs some time to reset to factory settings 
                        Thread.Sleep(4000);
                    }
                    else
                    {
                        // A missing or malformed response is reported as an error and leaves res
                        // false.
                        kernel.ServicesManager.NotifyError(ArchitectureLayer.Services.ErrorLevel.Error, Properties.Resources.ERROR_RESET_TO_FACTORY_SETTINGS);
                    }
                }
                finally
                {
                    // The lock is released in finally, so an exception from the write cannot keep
                    // it held.
                    this._deviceBrick.ProtocolsManager.ReleaseProtocolLock();
                }
            }

            return res;
        }

        /// <summary>
        /// The function checks the drive firmware version.
        /// The firmware version is accquired from the drive.
        /// </summary>
        /// <param name="deviceCompatData">Device compatibility data</param>
        /// <param name="driveCompatData">Drive compatibility data</param>
        /// <param name="userOption">Used to decide if user needs to display with option (GetDriveCompatData)</param>
        /// <returns>True if drive firmware is same as the project firmware else false</returns>
        private bool TestDeviceVgp(ushort[] deviceCompatData, ushort[] driveCompatData, ref bool userOption)
        {
            ParametersManager.Valorizations.Attributes.IAttribute compatibility = this._deviceBrick.ExtraDataParametersManager.GetAttribute(FIRMWARE_COMPATIBILTY);//"MDL#Environment|CFG#States|CFG#AdditionnalStates|CFG#CommunicationMode|PRM#FirmwareCompatibility|ATB#value"
            // Any difference at index 7 returns false with userOption set; equal values return
            // true and leave userOption unchanged.
            if (deviceCompatData[7] != driveCompatData[7])
            {
                // Device above drive gives 2. For example, device 14 and drive 12 write 2 into
                // FirmwareCompatibility.
                if (deviceCompatData[7] > driveCompatData[7])
                {
                    if (compatibility != null)
                    {
                        compatibility.ChangeFrom(this, 2, true);
                    }
                }
                else if ((deviceCompatData[7] < 12) && driveCompatData[7] >= 12)
                {
                    // Device below 12 while the drive is at 12 or more gives 1. Other differences,
                    // such as device 10 and drive 11, leave the attribute unchanged.
                    if (compatibility != null)
                    {
                        compatibility.ChangeFrom(this, 1, true);
                    }
                }
                userOption = true;
                return false;// Force update..
            }
            return true;
        }

        /// <summary>
        /// The function gets data about the device from Drive
        /// </summary>
        /// <param name="deviceCompatData">Device compatibility data</param>
        /// <returns>True if each data is received else false</returns>
        private bool GetDeviceCompatData(ref ushort[] deviceCompatData)
        {
            bool res = false;
            // The caller's array is replaced by the returned one, even on failure, so the caller
            // may get null or a short array.
            deviceCompatData = identificationTools.GetDeviceCompatibilityDatas();
            // Success only means at least 22 entries; other methods read indexes up to 26.
            if (deviceCompatData != null && deviceCompatData.Length >= 22)
            {
                res = true;
            }
            return res;
        }

        /// <summary>
        /// The function gets data about the device from Drive
        /// </summary>
        /// <param name="deviceCompatData">Device compatibility data</param>
        /// <returns>True if each data is received else false</returns>
        private bool GetDriveCompatData(ref ushort[] deviceCompatData)
        {
            bool res = false;
            // The parameter named deviceCompatData receives the drive data here.
            deviceCompatData = identificationTools.GetDriveCompatibilityData();
            if (deviceCompatData != null && deviceCompatData.Length >= 22)
            {
                res = true;
            }
            return res;
        }

        /// <summary>
        /// This function checks the compatibility data received and updates the user option with appropriate message
        /// </summary>
        /// <param name="deviceCompatData">Device compatibility data</param>
        /// <param name="driveCompatData">Drive compatibility data</param>
        /// <param name="specificMessage">Used to decide if user needs to display specific message or default message</param>
        /// <returns>True if offline (DTM) compatibility data is same as device compatibility data else false</returns>
        private bool TestCompatibilityData(ushort[] deviceCompatData, ushort[] driveCompatData, ref string specificMessage)
        {
            // Returns false if any listed index differs. All indexes are checked, with no early
            // exit, and index 0x1a (26) needs at least 27 entries in both arrays.
            bool res = true;
            // Here we will check what user can change with same Firmware version.
            //The order should be based on priority. 
            //14 - PWT type mismatch
            //18 Option module mismatch
            //22 card 3
            //11 - WCAL mistmatch
            //13 Specific Refrence version change
            //15 - F4 SM Mismatch
            //16 F4 BO Mismatch
            //17 F4 RO Mismatch

            UInt16[] compatibilityElements = new UInt16[] { 0x0b, 0x0c, 0x0f, 0x10, 0x11, 0x12, 0x19, 0x1a, 0x0e, 0x16, 0x0d };
            for (byte index = 0; index < compatibilityElements.Length; index++)
            {
                int i = compatibilityElements[index];
                if (deviceCompatData[i] != driveCompatData[i])
                {
                    res = false;
                    // Indexes 0x0f and above, such as 0x11, set the option-board message; 0x0b,
                    // 0x0c, 0x0d and 0x0e change only the result.
                    if (i >= 0x0f)
                    {
                        specificMessage = Properties.Resources.TOPO_DISMATCH_OPTIONBOARD;
                    }
                }
            }

            return res;
        }

        /// <summary>
        /// Function to prepare compatibility data
        /// </summary>
        /// <param name="itemIndex"></param>
        /// <param name="valueDTM"></param>
        /// <param name="valueDevice"></param>
        private void PrepareCompatibilityData(UInt16 itemIndex, UInt16 valueDTM, UInt16 valueDevice)
        {
            List<string> itemInfo = null;
            // Only indexes 14, 13, 22 and 9 have reference entries; any other index adds no row.
            referenceInfo.TryGetValue(itemIndex, out itemInfo);
            if (itemInfo != null)
            {
                // Rows are added to both lists together, so row n of the project list and row n of
                // the drive list describe the same item.
                projectMismatchData.Add(new string[] { itemInfo[0], //item reference
                                                itemInfo[1], // item description
                                                valueDTM.ToString() }); // DTM value
                driveMismatchData.Add(new string[] { itemInfo[0], //item reference
                                                itemInfo[1], // item description
                                                valueDevice.ToString() }); // Device value  

            }
        }

        /// <summary>
        /// Function to get incompatibility data (To get Incompatible components)
        /// </summary>
        /// <param name="dtmCompatData"></param>
        /// <param name="driveCompatData"></param>
        private void GetInCompatibilityData(UInt16[] dtmCompatData, UInt16[] driveCompatData)
        {
            try
            {
                // The lists are rebuilt on each call, so rows never pile up across runs; an
                // exception leaves them partly filled.
                projectMismatchData = new List<string[]>();
                driveMismatchData = new List<string[]>();


                // Checked in the order power type, specific reference, card 3, card 1, which sets
                // the row order in the InconsistentTopology dialog.
                UInt16 typeIndex = 0x0e;
                UInt16 specificRefIndex = 0x0d;
                UInt16 C3CTindex = 0x16;
                UInt16 C1CTindex = 0x09;
                if (dtmCompatData[typeIndex] != driveCompatData[typeIndex])
                {
                    //Prepare Information
                    PrepareCompatibilityData(typeIndex, dtmCompatData[typeIndex], driveCompatData[typeIndex]);

                }
                if (dtmCompatData[specificRefIndex] != driveCompatData[specificRefIndex])
                {
                    //Prepare Information
                    PrepareCompatibilityData(specificRefIndex, dtmCompatData[specificRefIndex], driveCompatData[specificRefIndex]);

                }
                if (dtmCompatData[C3CTindex] != driveCompatData[C3CTindex])
                {
                    //Prepare Information
                    PrepareCompatibilityData(C3CTindex, dtmCompatData[C3CTindex], driveCompatData[C3CTindex]);

                }
                if (dtmCompatData[C1CTindex] != driveCompatData[C1CTindex])
                {
                    //Prepare Information
                    PrepareCompatibilityData(C1CTindex, dtmCompatData[C1CTindex], driveCompatData[C1CTindex]);

                }
                if (this.uDTMRatedVoltage != this.uDeviceRatedVoltage)
                {

                    projectMismatchData.Add(new string[] { "WCAL", "Drive rate Voltage", uDTMRatedVoltage.ToString() });
                    driveMismatchData.Add(new string[] { "WCAL", "Drive rate Voltage", uDeviceRatedVoltage.ToString() });
                }
            }
            catch (Exception)
            {
            }

        }

        /// <summary>
        /// This function checks the compatibility data received and updates the user option with appropriate message
        /// </summary>
        /// <param name="deviceCompatData">Device compatibility data</param>
        /// <param name="driveCompatData">Drive compatibility data</param>
        /// <param name="specificMessage">Used to decide if user needs to display specific message or default message</param>
        /// <param name="showUserChoice">Set when the user can choose to update the topology</param>
        /// <returns>True if offline (DTM) compatibility data is same as device compatibility data else false</returns>
        private bool TestCompatibilityData(ushort[] deviceCompatData, ushort[] driveCompatData, ref bool specificMessage, ref bool showUserChoice)
        {
            // Index 0x09 is compared in addition to the other overload's list. The result stays
            // true unless the early return fires, and mismatches are reported through the two ref
            // flags.
            bool res = true;
            bool isAPMregistrationCompleted = false;

            // Here we will check what user can change with same Firmware version.
            //The order should be based on priority. 
            //14 - PWT type mismatch
            //22 card 3
            //13 - Specific Refrence version change
            //15 - F4 SM Mismatch
            //16 F4 BO Mismatch
            //17 F4 RO Mismatch
            //18 Option module mismatch
            //11 - Active power scale mistmatch
            //12 - Reactive      

            UInt16[] compatibilityElements = new UInt16[] { 0x0b, 0x0c, 0x0f, 0x10, 0x11, 0x12, 0x19, 0x1a, 0x0e, 0x16, 0x0d, 0x09 };
            for (byte index = 0; index < compatibilityElements.Length; index++)
            {
                int i = compatibilityElements[index];
                if (i == 0x1b)//No need to compare Vendor data for subdevice
                {
                    break;
                }
                if (deviceCompatData[i] != driveCompatData[i])
                {
                    // Read again at each mismatch; a missing attribute counts as registration not
                    // started.
                    ParametersManager.Valorizations.Attributes.IAttribute apmRegist = kernel.ElementsProvider.GetElement<ParametersManager.Architecture.ParametersManagerBrick>(EXTRADATAPM)
                              ?.parameterManagerPort?.GetAttribute(APM_REGISTRATION_STARTED);
                    if (apmRegist != null)
                    {
                        isAPMregistrationCompleted = apmRegist.AsBoolean();
                    }
                    // Before APM registration, the first mismatch copies the project firmware into
                    // the display attribute, shows the mismatch message and fails the check.
                    if (!isAPMregistrationCompleted)
                    {
                        UpdateFirmwareVersionToProject();

                        PrepeareMessage(Properties.Resources.FWC_STMT_TITLE, Properties.Resources.Topology_Mismatch_Message);
                        return false;
                    }
                    // A power type or card mismatch sets specificMessage and stops the scan.
                    // Choice indexes come earlier in the order, so they can already have set
                    // showUserChoice; for example, 0x0d followed by 0x09 sets both flags.
                    if (i == 0x0e || i == 0x16 || i == 0x09)
                    {

                        specificMessage = true;
                        break;
                    }
                    else
                    {
                        // Other indexes keep scanning, so several choice mismatches still give one
                        // true flag.
                        showUserChoice = true;
                    }
                }
            }

            return res;
        }

        /// <summary>
        /// This function will update the module used
        /// Module can be updated to SLOTA, SLOTB, SLOTC.
        /// </summary>
        /// <param name="showUserChoice">Show dynamic update dialogbox</param>
        /// <param name="driveCompatData">driveCompatData</param>
        /// <param name="isDynamicTopologySupported">Set when the dynamic topology update is required</param>
        /// <returns>True if Dynamic module updated successfully else false</returns>
        private bool UpdateDynamicModule(bool showUserChoice, ushort[] driveCompatData, ref bool isDynamicTopologySupported)
        {
            // Both TopologyInfo objects are passed to the ModifyTopologyMismatch dialog; the drive
            // one gets its slots overwritten first.
            TopologyInfo driveTopologyInfo = identificationTools.GetDriveTopologyInfo();
            TopologyInfo projectTopologyInfo = identificationTools.GetProjectTopologyInfo();
            ParametersManagerBrick EXTRADATAPMData = kernel.ElementsProvider.GetElement<ParametersManager.Architecture.ParametersManagerBrick>(EXTRADATAPM);
            ParametersManager.Valorizations.Attributes.IAttribute forwardCompatibility = null;
            ParametersManager.Valorizations.Attributes.IAttribute forwardCompatibilityTemp = EXTRADATAPMData.GetElement(ForwardCompatibility) as ParametersManager.Valorizations.Attributes.IAttribute;
            if (forwardCompatibilityTemp != null)
            {
                forwardCompatibility = forwardCompatibilityTemp;
            }

            // Slots come from drive indexes 15, 17 and 25 as decimal strings; for example, 0x694C
            // becomes "26956".
            driveTopologyInfo.SlotA = driveCompatData[15].ToString();
            driveTopologyInfo.SlotB = driveCompatData[17].ToString();
            driveTopologyInfo.SlotC = driveCompatData[25].ToString();

            bool resultCount = true;
            // Without a user choice, the method returns true with no dialog and leaves
            // isDynamicTopologySupported unchanged.
            if (showUserChoice)
            {
                ParametersManager.Valorizations.Attributes.IAttribute compatibility = _deviceBrick.ExtraDataParametersManager.GetAttribute(FIRMWARE_COMPATIBILTY);//"MDL#Environment|CFG#States|CFG#AdditionnalStates|CFG#CommunicationMode|PRM#FirmwareCompatibility|ATB#value"

                //Change to message asking the user that this is going to change his configuration
                object[] result = (_deviceBrick as RENLAVO.SysDev.Architecture.DeviceBrick)?.functionManager
                .DisplayComplexDialogBox("ModifyTopologyMismatch", new object[] { projectTopologyInfo, driveTopologyInfo });

                // Acceptance needs more than one result element with an int 1 first; anything else
                // clears FirmwareCompatibility and returns false.
                if (result != null && result.Length > 1 && result[0] is int && (int)result[0] == 1)
                {
                    //After accepting this new message asks if you wants to overwrite the firmware
                    object[] safetyResult = ((RENLAVO.SysDev.Architecture.DeviceBrick)_deviceBrick).functionManager.DisplayComplexDialogBoxNoBorder("ModifyTopologySafetyDialogBox", new object[] { false, MsgStyle.MsgYesNo });
                    // Any first safety result other than "0" counts as acceptance.
                    if (safetyResult != null && safetyResult[0].ToString() != "0")
                    {
                        // Matching firmware (after removing a trailing "_Shadow" from the project
                        // version) needs no dynamic update.
                        if (driveTopologyInfo.FirmwareVersion == GetFirmwareRemovingShadow(projectTopologyInfo.FirmwareVersion))
                        {
                            isDynamicTopologySupported = false;
                        }
                        else
                        {
                            isDynamicTopologySupported = true;
                            // When forward compatibility is on, the dynamic update is not
                            // requested even though the firmware differs.
                            if (forwardCompatibility != null && forwardCompatibility.AsBoolean())
                            {
                                isDynamicTopologySupported = false;
                            }
                        }
                    }
                    else
                    {
                        //The user does not accept the project firmware version while having the topology mismatch -> remove the lock!
                        compatibility.ChangeFrom(this, 0, true);// 0(None) 
                        // Declining the safety dialog clears FirmwareCompatibility to 0 and fails
                        // the update.
                        resultCount = false;
                        isDynamicTopologySupported = false;
                    }
                    // A synchronized project ("YES") makes the update fail with an error even
                    // after both dialogs were accepted.
                    if (syncAttribute != null && syncAttribute.AsString() == "YES")
                    {
                        resultCount = false;
                        kernel.ServicesManager.NotifyError(ArchitectureLayer.Services.ErrorLevel.Error, Properties.Resources.Error_UpdateTopology);
                    }
                }
                else
                {
                    if (compatibility != null)
                    {
                        //The user does not accept the project firmware version while having the topology mismatch -> remove the lock!
                        compatibility.ChangeFrom(this, 0, true);// 0(None) 
                        resultCount = false;
                    }
                }
            }
            // The caller makes the run supported when this is true.
            return resultCount;
        }

        /// <summary>
        /// Function to update firmware version to project
        /// </summary>
        private void UpdateFirmwareVersionToProject()
        {
            // Link to update project firmware: MDL#Topology|CFG#System_Temp|CFG#Drive_Temp|PRM#Drive_Identification|ATB#Drive_Firmware Version
            ParametersManager.Valorizations.Attributes.IAttribute projectFirmware = _deviceBrick?.ParametersManager.GetAttribute(PROJECT_FIRMWARE);
            // Link to update drive firmware : MDL#Topology|CFG#System_Current|CFG#Drive_Current|PRM#Drive_Identification|ATB#Drive_Firmware Version
            ParametersManager.Valorizations.Attributes.IAttribute driveFirmwareDisplay = _deviceBrick?.ParametersManager?.GetAttribute(DRIVE_FIRMWARE_DISPLAY);
            // Copies the project firmware string into the display attribute only when both
            // attributes exist.
            if (driveFirmwareDisplay != null && projectFirmware != null)
            {
                driveFirmwareDisplay.ChangeFrom(this, projectFirmware.AsString(), true);
            }
        }

        /// <summary>
        /// Returns null unchanged. For example, "V2.1_Shadow" becomes "V2.1".
        /// </summary>
        private string GetFirmwareRemovingShadow(string firmwareVersion)
        {
            if (firmwareVersion != null && firmwareVersion.EndsWith(ShadowFamily))
            {
                string correctShadowString = "_Shadow";

                // Removes as many characters as "_Shadow" has, which is seven.
                firmwareVersion = firmwareVersion.Substring(0, firmwareVersion.Length - correctShadowString.Length);
            }

            return firmwareVersion;
        }
        #endregion
        #region DialogBoxUtility
        /// <summary>
        /// Holds the single style value OK, which PrepeareMessage passes to the modal dialog.
        /// </summary>
        static class DialogBoxUtility
        {
            public enum DialogBoxStyle
            {
                OK = 0,
            }
        }
        #endregion
    }
}
