/*
 * Decides whether a named drive operation (Download, Upload, Connect or SaveRequest) may proceed,
 * and DoExecute returns the answer as a one-element object array. For drive operations it connects
 * through the protocols manager and reads a status object into shared fields: fault flag, fault
 * code, motor running and current injection. CheckDriveInFault then uses those fields and may
 * prompt the user, unlock a protected drive with a password, or reset the drive to factory
 * settings, so ReadDriveStatus must run before CheckDriveInFault in each call. SaveRequest skips
 * the connection and asks each sub-device's own check service instead. For other operations, the
 * connection is closed in the finally block when an active protocol exists.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using ArchitectureLayer.Architecture;
using ArchitectureLayer.Architecture.Attributes;
using ArchitectureLayer.Services;
using CommonDtmServices;
using CommonDtmShared.CommonEnums;
using CommonDtmShared.Protection;
using DriveTransportServices.DriveTransportTypes;
using BriraTix.Properties;
using ParametersManager.Architecture;
using ParametersManager.Valorizations;
using ParametersManager.Valorizations.Attributes;
using ParametersManager.Valorizations.Configurations;
using ParametersManager.Valorizations.Parameters;
using RENLAVO.ProtMgr.Architecture;
using RENLAVO.SysDev.Architecture;

namespace BriraTix.Common
{
    [DefaultService(true)]
    public class CheckOperationAllowed : SynchronousService
    {
        /// <summary>
        /// Protection states. The Psst value read from the drive is compared against these numbers
        /// (0 to 3), and Unknown is also written as the fallback when the protection object can't
        /// be read.
        /// </summary>
        public enum DriveState
        {
            Unprotected,
            ProtectedUnlocked,
            ProtectedLocked,
            Unknown
        }

        private const string ServiceId = "CheckOperationAllowed";
        private const string ReadObjectsActionId = "ReadObjects";
        private const string ReadParamsNonConsService = "ReadParamsNonCons";
        private readonly SystemDeviceBrick _systemDevice;
        /// <summary>
        /// Service looked up on each sub-device for SaveRequest, and ended on the system device by
        /// EndExecute.
        /// </summary>
        private const string SubServiceId = "CheckOperationAllowedDriveV1";
        private const string ReadObjectsActionID = "ReadObjects";
        private const string Value = "Value";
        /// <summary>
        /// Protection options cached across calls. They are created on first use in
        /// CheckDriveIsLocked and refilled from the drive on each check.
        /// </summary>
        private ProtectionOptions transferRights;
        /// <summary>
        /// Resolved once in the constructor. It stays null when the owner is not a
        /// SystemDeviceBrick or the path isn't found.
        /// </summary>
        private IAttribute currentOperationAttrib;
        private const string CurrentOperation = "MDL#Environment|CFG#States|CFG#ApplicativeStates|PRM#CurrentOperation|ATB#value";
        private readonly IProtocolsManagerPort _protocolsManager;
        private IDeviceBrick deviceBrick;
        /// <summary>
        /// Status fields written by ReadDriveStatus and read afterwards by DoExecute and
        /// CheckDriveInFault, so they hold the values from the last successful read.
        /// </summary>
        private bool _isDriveInFault;
        private bool _isMotorRunning;
        private bool _isCurrentInjected;
        /// <summary>
        /// Fault code taken from byte 6 of the status object and compared against DDTLFT values in
        /// CheckDriveInFault.
        /// </summary>
        private ushort _valueLft;
        private const string DownloadOperation = "Download";
        private const string UploadOperation = "Upload";
        private const string ConnectOperation = "Connect";
        private const string SaveRequest = "SaveRequest";

        /// <summary>
        /// Only a SystemDeviceBrick owner gives the service a protocols manager and an operation
        /// attribute. With any other owner both stay null, so drive operations can't connect or
        /// read status.
        /// </summary>
        public CheckOperationAllowed(IDeviceBrick serviceOwner) : base(ServiceId, serviceOwner)
        {
            this._systemDevice = serviceOwner as SystemDeviceBrick;
            if (this._systemDevice != null)
            {
                this._protocolsManager = this._systemDevice.protocolsManager;
                this._systemDevice.ParametersManager.GetModel("DeviceParameters");
                IAttribute attribute = this._systemDevice.ExtraDataParametersManager.GetElement(CheckOperationAllowed.CurrentOperation) as IAttribute;
                if (attribute != null)
                {
                    this.currentOperationAttrib = attribute;
                }
            }
        }

        protected override object[] DoExecute(params object[] arguments)
        {
            object[] ret = { false };
            // A non-string first argument throws here, before the try block, so no connect or
            // disconnect takes place.
            String operation = (String)arguments[0];
            bool operationAllowedStatus = false;

            try
            {
                // SaveRequest is answered by sub-devices and needs no connection. Every other
                // non-empty operation connects first, and the matching disconnect is in the
                // finally block.
                if (!String.IsNullOrEmpty(operation) && !operation.Equals(SaveRequest))
                {
                    if (this._protocolsManager != null && this._protocolsManager.GetActiveProtocol() != null)
                    {
                        this._protocolsManager.Connect();
                    }
                    else
                    {
                        // Without an active protocol the error is reported but execution
                        // continues, so the later status read decides the outcome.
                        kernel.ServicesManager.NotifyError(ErrorLevel.Error, Resources.DEFAULT_CONNEXION);
                    }
                }

                // Records the requested name on every call, including unknown names, and the
                // boolean result is ignored.
                UpdateCurrentOperationAttribute(operation);

                switch (operation)
                {
                    case DownloadOperation:
                    {
                        currentOperationAttrib.ChangeFromString(this, DownloadOperation);
                        bool downloadAllowed;
                        // Only Download passes checkSession true, so ReadDriveStatus also asks the
                        // session info whether download is permitted.
                        if (!ReadDriveStatus(true, out downloadAllowed))
                        {
                            kernel.ServicesManager.NotifyError(ErrorLevel.Error, Resources.ERROR_READING_DRIVE_STATUS_FAILED);
                        }
                        else
                        {
                            // When the session info denies download, this break leaves the switch
                            // with the status still false.
                            if (!downloadAllowed)
                            {
                                kernel.ServicesManager.NotifyError(ErrorLevel.Error, Resources.SecondSessionDownloadDeniedMessage);
                                break;
                            }

                            // Relies on the fault fields just filled by ReadDriveStatus.
                            operationAllowedStatus = CheckDriveInFault(operation);
                            // A drive that passes the fault check is still refused while the motor
                            // runs or current is injected. The message is shown only when the link
                            // isn't in timeout, but the refusal applies either way.
                            if (operationAllowedStatus && (this._isMotorRunning || this._isCurrentInjected))
                            {
                                if (this._protocolsManager != null && !this._protocolsManager.IsInTimeout())
                                {
                                    kernel.ServicesManager.NotifyError(ErrorLevel.Error,
                                        Resources.ERROR_DOWNLOAD_ABORTED_MOTOR_RUNNING);
                                }
                                operationAllowedStatus = false;
                            }
                            break;
                        }
                        // Reached only when the status read failed, after that error was reported.
                        operationAllowedStatus = false;
                        break;
                    }
                    case UploadOperation:
                    case ConnectOperation:
                    {
                        bool downloadAllowed;
                        // Upload and Connect read status without the session check, so
                        // downloadAllowed is not used here.
                        if (!ReadDriveStatus(false, out downloadAllowed))
                        {
                            kernel.ServicesManager.NotifyError(ErrorLevel.Error, Resources.ERROR_READING_DRIVE_STATUS_FAILED);
                        }
                        else
                        {
                            operationAllowedStatus = CheckDriveInFault(operation);
                        }
                        break;
                    }
                    case SaveRequest:
                    {
                        // Stays allowed when there is no system device or no sub-device offers the
                        // sub-service.
                        operationAllowedStatus = true;
                        if (this._systemDevice != null)
                        {
                            if (this._systemDevice.SubDevices != null && this._systemDevice.SubDevices.Count > 0)
                            {
                                foreach (IDeviceBrick subDevice in this._systemDevice.SubDevices.Values)
                                {
                                    if (subDevice.SynchronousServiceExists(SubServiceId))
                                    {
                                        // Each sub-device that answers with a bool overwrites the
                                        // status. Answers true then false give false, and false
                                        // then true give true; answers that aren't a bool leave
                                        // the status unchanged.
                                        object[] result = subDevice.ExecuteSynchronousDeviceService(SubServiceId, new[] { SaveRequest });
                                        if (result?[0] is bool)
                                        {
                                            operationAllowedStatus = (bool)result[0];
                                        }
                                    }
                                }
                            }
                        }
                        break;
                    }
                    // Any other name, including null or empty, is refused.
                    default:
                        operationAllowedStatus = false;
                        break;
                }

            }
            finally
            {
                // Uses the same test as the connect step, so only calls that tried to connect
                // disconnect, even when a check throws.
                if (!String.IsNullOrEmpty(operation) && !operation.Equals(SaveRequest))
                {
                    if (this._protocolsManager != null && this._protocolsManager.GetActiveProtocol() != null)
                    {
                        this._protocolsManager.Disconnect();
                    }
                }
            }
            ret[0] = operationAllowedStatus;
            return ret;
        }

        /// <summary>
        /// Ends the sub-service used for SaveRequest checks. Skipped when there is no system device
        /// or its sub-device collection is null.
        /// </summary>
        public override void EndExecute()
        {
            if (this._systemDevice != null && this._systemDevice.SubDevices != null)
            {
                this._systemDevice.EndSynchronousDeviceService(SubServiceId, null);
            }
        }

        /// <summary>
        /// Writes the operation name to the CurrentDtmOperation attribute and returns whether the
        /// change succeeded. Returns false when the device or the attribute is missing.
        /// </summary>
        private bool UpdateCurrentOperationAttribute(string valueString)
        {
            var currentDtmOperationAttribute = ((SystemDeviceBrick)_systemDevice)?.ExtraDataParametersManager?.GetElement("MDL#Environment|CFG#States|CFG#ApplicativeStates|ATB#CurrentDtmOperation") as IAttribute;
            return currentDtmOperationAttribute != null && currentDtmOperationAttribute.ChangeFrom(this, valueString);

        }

        /// <summary>
        /// Combines the first two bytes big-endian: {0x01, 0x02} gives 0x0102 = 258.
        /// </summary>
        private int ConvertToInt(byte[] inTwoBytePassword)
        {
            byte highByte = inTwoBytePassword[0];
            int lowByte = inTwoBytePassword[1];
            return (highByte << 8) + lowByte;
        }

        /// <summary>
        /// Decodes the protection object two bytes at a time, big-endian: bytes 4-5 are Cgty, 6-7
        /// Psst, 8-9 Ulr and 10-11 Dlr. For example, a Psst pair {0x00, 0x02} gives 2, which is
        /// DriveState.ProtectedLocked.
        /// </summary>
        private void GetObjectValue(ReadObjectResult readObjectResult, ProtectionOptions protectionOptions)
        {
            // A failed read, a null value or fewer than 12 bytes takes the fallback branch.
            if ((readObjectResult.result == eReadWriteObj.just_Ok) && (readObjectResult.value != null)
                && readObjectResult.length >= 12)
            {
                byte[] byteArray = readObjectResult.value;
                protectionOptions.Psst = (short)ConvertToInt(new byte[2] { byteArray[6], byteArray[7] });
                protectionOptions.Ulr = (short)ConvertToInt(new byte[2] { byteArray[8], byteArray[9] });
                protectionOptions.Dlr = (short)ConvertToInt(new byte[2] { byteArray[10], byteArray[11] });
                protectionOptions.Cgty = (short)ConvertToInt(new byte[2] { byteArray[4], byteArray[5] });
            }
            else
            {
                // The fallback marks protection as Unknown, which CheckDriveIsLocked treats like
                // any state other than ProtectedLocked.
                protectionOptions.Psst = (short)DriveState.Unknown;
                protectionOptions.Dlr = 4;
                protectionOptions.Ulr = (short)DriveState.Unknown;
                protectionOptions.Cgty = 0;
            }
        }

        /// <summary>
        /// Reads the protection configuration object and decodes it into protectionOptions. The
        /// options are left as they were when there is no protocols manager or the reply isn't a
        /// bool plus exactly one ReadObjectResult.
        /// </summary>
        private void ReadConfigurationInfo(ProtectionOptions protectionOptions)
        {
            object[] arguments = { (ushort)ReadObjectKeys.CFG_TOP_TYPE_OCC_PASS };
            if (((DeviceBrick)_systemDevice).ProtocolsManager != null)
            {
                object[] result = ((DeviceBrick)_systemDevice).ProtocolsManager.ExecuteCommunicationService(ReadObjectsActionId, arguments);
                if (result != null)
                {
                    if (result.Length == 2)
                    {
                        if (result[0] is bool && result[1] is ReadObjectResult[])
                        {
                            ReadObjectResult[] objectResult = result[1] as ReadObjectResult[];
                            if (objectResult != null && objectResult.Length == 1)
                            {
                                GetObjectValue(objectResult[0], protectionOptions);
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Returns true when the drive is not ProtectedLocked (Unknown included), or when the user
        /// enters a password that unlocks it. Returns false when the user answers No or the dialog
        /// returns null.
        /// </summary>
        private bool CheckDriveIsLocked()
        {
            bool userValidated = false;
            string message = string.Empty;
            DialogBoxResult? dialogBoxResult = null;

            if (transferRights == null)
            {
                transferRights = new ProtectionOptions();
            }

            // Refreshes the cached options before every check. If the read never reaches
            // GetObjectValue, the values from the previous call, or those of a new
            // ProtectionOptions, are used.
            ReadConfigurationInfo(transferRights);
            if (transferRights != null)
            {
                if (transferRights.Psst == (short)DriveState.ProtectedLocked)
                {
                    String passwordUI = null;
                    // The loop ends when the user answers No, when the dialog returns null, or
                    // when an unlock succeeds. An invalid entry sets the error message and
                    // re-prompts with the previous entry, while a failed unlock re-prompts without
                    // changing the message.
                    while (dialogBoxResult != DialogBoxResult.No)
                    {
                        object[] result = ((DeviceBrick)_systemDevice).functionManager?.DisplayComplexDialogBox("EnterPasswordForFCS", message, passwordUI);
                        if (result != null)
                        {
                            dialogBoxResult = (DialogBoxResult)result[0];
                            if (dialogBoxResult == DialogBoxResult.Yes)
                            {
                                passwordUI = (String)result[1];

                                if (IsValidPassword(passwordUI))
                                {
                                    userValidated = ProtectionUnlock(passwordUI);
                                    if (!userValidated)
                                    {
                                        continue;
                                    }
                                    break;
                                }

                                message = Resources.PASSWORD_VALUE_NOT_VALID_ERROR;
                            }
                            else if (dialogBoxResult == DialogBoxResult.No)
                            {
                                userValidated = false;
                            }
                        }
                        else
                        {
                            break;
                        }
                    }
                }
                else
                {
                    userValidated = true;
                }
            }

            return userValidated;
        }

        private void GetDeviceName(out string comDeviceName, out string dtmDeviceName)
        {
            comDeviceName = string.Empty;
            dtmDeviceName = string.Empty;

            IAttribute attribute = this._systemDevice.ParametersManager
                .GetAttribute(
                    "MDL#Topology|CFG#System_Current|CFG#Drive_Current|PRM#Drive_Identification|ATB#Drive_Reference");
            if (attribute != null)
            {
                dtmDeviceName = attribute.AsString();
            }

            attribute = this._systemDevice.extraDataParametersManager.GetAttribute(
                "MDL#Environment|CFG#States|CFG#ApplicativeStates|ATB#DtmScanInfo");
            if (attribute != null)
            {
                comDeviceName = attribute.AsString();
            }
        }

        private void UpdateAddressInfoToFdt(string dtmAddress)
        {
            IAttribute attribute2 = this._systemDevice.extraDataParametersManager.GetAttribute(
                "MDL#Environment|CFG#States|CFG#ApplicativeStates|ATB#AddressUsedByDTM");
            if (attribute2 != null)
            {
                attribute2.ChangeFrom(this, string.Empty);
                attribute2.ChangeFrom(this, dtmAddress);
            }
        }

        /// <summary>
        /// Reads the drive password as three 16-bit parameters into a 6-byte buffer, two bytes
        /// each, then decrypts it. It returns an empty secure string when the link is in timeout,
        /// the read fails or the first word is 0. A zero second or third word leaves its two bytes
        /// at 0.
        /// </summary>
        private System.Security.SecureString ReadPasswordOnline()
        {
            if (this._systemDevice != null && this._systemDevice.ProtocolsManager != null && this._systemDevice.ProtocolsManager.IsInTimeout())
            {
                return ProtectionUtilities.ToSecureString(string.Empty);
            }

            string password = string.Empty;
            byte[] bytes = new byte[6];

            object[] arguments = { (ushort)ReadParameterKeys.RAM_DRIVE_PASSWORD1, (ushort)ReadParameterKeys.RAM_DRIVE_PASSWORD2, (ushort)ReadParameterKeys.RAM_DRIVE_PASSWORD3 };
            if (this._systemDevice != null && this._systemDevice.ProtocolsManager != null)
            {
                object[] rData = this._systemDevice.ProtocolsManager.ExecuteCommunicationService(ReadParamsNonConsService, arguments);

                if (rData != null && rData.Length == 2 && rData[0] is bool)
                {
                    if ((bool)rData[0])
                    {
                        ReadParamResult[] readResult = (ReadParamResult[])rData[1];
                        if (readResult != null)
                        {
                            byte[] test = null;
                            ushort firstPassword = (ushort)readResult[0].value;
                            if (firstPassword != 0)
                            {
                                // BitConverter uses machine byte order, so on a little-endian
                                // machine 0x1234 is stored as {0x34, 0x12}.
                                test = BitConverter.GetBytes(firstPassword);
                                bytes[0] = test[0];
                                bytes[1] = test[1];

                                ushort secondPassword = (ushort)readResult[1].value;
                                if (secondPassword != 0)
                                {
                                    test = BitConverter.GetBytes(secondPassword);
                                    bytes[2] = test[0];
                                    bytes[3] = test[1];
                                }

                                ushort thirdPassword = (ushort)readResult[2].value;
                                if (thirdPassword != 0)
                                {
                                    test = BitConverter.GetBytes(thirdPassword);
                                    bytes[4] = test[0];
                                    bytes[5] = test[1];
                                }
                                password = ProtectionUtilities.GetDecryptedPassword(bytes);
                            }
                        }
                    }
                }
            }
            return ProtectionUtilities.ToSecureString(password);
        }

        /// <summary>
        /// Rejects null, empty or longer-than-six entries before touching the drive. It then pads
        /// the entry to full length and compares it with the password read online. An empty drive
        /// password never matches, so when the drive password can't be read every entry is
        /// rejected.
        /// </summary>
        private bool IsValidPassword(string enteredPasswd)
        {
            if (String.IsNullOrEmpty(enteredPasswd) || enteredPasswd.Length > 6)
            {
                return false;
            }

            string drivePass = ProtectionUtilities.ToNormalString(ReadPasswordOnline());
            string newpassword = ProtectionUtilities.GetFullLengthPassword(enteredPasswd);
            if (drivePass != String.Empty && drivePass == newpassword)
            {
                return true;
            }

            return false;
        }

        /// <summary>
        /// Validates against the drive first, so a wrong password never reaches the lock command.
        /// </summary>
        private bool ProtectionUnlock(String userPassword)
        {
            return IsValidPassword(userPassword) && LockUnlockDrive(userPassword);
        }

        /// <summary>
        /// Sends LockUnlock between OpenSession and CloseSession, and returns the command's first
        /// result as a bool. Returns false when there is no protocols manager, the session doesn't
        /// open, or no result comes back.
        /// </summary>
        public bool LockUnlockDrive(String currentPassword)
        {
            object[] rData = null;
            bool ret = false;
            System.Security.SecureString password1 = ProtectionUtilities.ToSecureString(currentPassword);
            object[] Arg = new object[1] { password1 };
            if (this._systemDevice != null && this._systemDevice.ProtocolsManager != null)
            {
                object[] resultObj = this._systemDevice.ProtocolsManager.ExecuteCommunicationService("OpenSession", null);
                if (resultObj != null && (bool)resultObj[0])
                {
                    rData = ((DeviceBrick)_systemDevice).ProtocolManager.ExecuteCommunicationService("LockUnlock", Arg);
                    this._systemDevice.ProtocolsManager.ExecuteCommunicationService("CloseSession", null);
                }
            }

            if (rData != null)
            {
                ret = (bool)rData[0];
            }

            return ret;
        }

        /// <summary>
        /// Allows the operation unless the drive is in fault with a blocking code:
        /// ST_LFT_HARD_ADJ_ARIA for any operation, or ST_LFT_SYS_BUS_OFF for Upload and Connect
        /// only, so Download with bus off passes. For a blocking code the drive must be unprotected
        /// or unlocked before the user is asked how to proceed; otherwise the operation is refused.
        /// </summary>
        private bool CheckDriveInFault(string currentOperation)
        {
            bool operationAllowedStatus = true;
            if (_isDriveInFault)
            {
                if (_valueLft == (ushort) DDTLFT.ST_LFT_HARD_ADJ_ARIA ||
                    ((currentOperation == UploadOperation || currentOperation == ConnectOperation) &&
                     _valueLft == (ushort) DDTLFT.ST_LFT_SYS_BUS_OFF))
                {
                    if (CheckDriveIsLocked())
                    {
                        // Continue allows the operation, ResetToFactorySettings allows it only if
                        // the reset write succeeds, and any other choice refuses it. A null dialog
                        // result keeps the status true.
                        object[] resultContinue =
                            ((DeviceBrick) _systemDevice).functionManager.DisplayComplexDialogBox(
                                "DriveInFaultAskToContinueDialogBox", "Drive In Error", new Object());
                        if (resultContinue != null)
                        {
                            DriveInFaultAskToContinueDialogBox.ResultDialogBox result = (DriveInFaultAskToContinueDialogBox.ResultDialogBox) resultContinue[0];
                            if (result == DriveInFaultAskToContinueDialogBox.ResultDialogBox.Continue)
                            {
                                operationAllowedStatus = true;
                            }
                            else if (result == DriveInFaultAskToContinueDialogBox.ResultDialogBox.ResetToFactorySettings)
                            {
                                operationAllowedStatus = ResetFcsParameter();
                            }
                            else
                            {
                                operationAllowedStatus = false;
                            }
                        }
                    }
                    else
                    {
                        operationAllowedStatus = false;
                    }
                }
            }
            return operationAllowedStatus;
        }

        /// <summary>
        /// Returns true only after a well-formed status read. It returns false when there is no
        /// manager, the link is in timeout, the lock can't be taken or the reply is malformed.
        /// downloadAllowed starts true, and only an explicit false in the session info denies
        /// download.
        /// </summary>
        private bool ReadDriveStatus(bool checkSession, out bool downloadAllowed)
        {
            downloadAllowed = true;
            bool status = false;
            const ushort LFT_INDEX = (ushort)ReadObjectKeys.MON_INDN_LFT;
            if (this._protocolsManager != null && !this._protocolsManager.IsInTimeout())
            {
                // Holds the protocol lock for the whole exchange, and the outer finally releases
                // it even if a command throws.
                if (this._protocolsManager.LockProtocol())
                {
                    try
                    {
                        if (checkSession)
                        {
                            try
                            {
                                // On PS3 FDT the session is opened before GetSessionInfo and
                                // closed in the inner finally, so the close runs before the status
                                // object is read.
                                if (this._systemDevice.IsPS3FDT())
                                {
                                    this._protocolsManager.ExecuteCommunicationService("OpenSession", null);
                                }

                                object[] commandStatus = this._protocolsManager.ExecuteCommunicationService("GetSessionInfo", null);
                                if (commandStatus != null && commandStatus.Length == 2)
                                {
                                    // The permission is the second element of the session info; a
                                    // missing or non-bool value leaves download allowed.
                                    if (commandStatus[1] is bool && (bool)commandStatus[1] == false)
                                    {
                                        downloadAllowed = false;
                                    }
                                }
                            }
                            finally
                            {
                                if (this._systemDevice.IsPS3FDT())
                                {
                                    this._protocolsManager.ExecuteCommunicationService("CloseSession", new object[] { true });
                                }
                            }
                        }

                        object[] arguments = { LFT_INDEX };
                        object[] result = this._protocolsManager.ExecuteCommunicationService(ReadObjectsActionId, arguments);
                        if (result != null)
                        {
                            if (result.Length == 2 && (bool)result[0])
                            {
                                ReadObjectResult[] objectResult = result[1] as ReadObjectResult[];
                                if (objectResult != null && objectResult.Length == 1 && objectResult[0].value != null)
                                {
                                    byte[] byteArray1 = objectResult[0].value;
                                    // Byte 6 is the fault code, and bytes 0-3 form a big-endian
                                    // 32-bit status word.
                                    this._valueLft = byteArray1[6];
                                    // Reversing the bytes puts the least significant byte first,
                                    // so BitArray index n is bit n of that word. For example,
                                    // bytes {0x00, 0x00, 0x00, 0x04} set only index 2.
                                    var bitArray = new System.Collections.BitArray(new[] { byteArray1[3], byteArray1[2], byteArray1[1], byteArray1[0] });
                                    this._isMotorRunning = GetBoolean((byte)DriveState2.RunningDetected, bitArray);
                                    this._isCurrentInjected = GetBoolean((byte)DriveState2.CurrentInjection, bitArray);
                                    this._isDriveInFault = GetBoolean((byte)DriveState2.FaultPresent, bitArray);
                                    status = true;
                                }
                            }
                        }
                    }
                    finally 
                    {
                        _protocolsManager.ReleaseProtocolLock();
                    }
                }
            }
            return status;
        }

        private bool IsEthernetOptionCardPresent()
        {
            IConfiguration deviceConfiguration = ((DeviceBrick)_systemDevice).kernel.ElementsProvider.GetElement<ParametersManagerBrick>(((DeviceBrick)_systemDevice).kernel.DomainId + "#DEV#Drive#DeviceModule.CD.ParameterModel").GetModel("DeviceParameters").GetConfiguration("RAM");
            bool optionPresent = false;
            if (deviceConfiguration != null)
            {
                IParameter optionParameter = deviceConfiguration.GetParameter("O1CT");
                optionPresent = (optionParameter?.GetAttribute(Value) as IExtendedAttribute)?.AsString() == "ADV";
            }

            return optionPresent;
        }

        /// <summary>
        /// Writes the factory-settings restore parameter under the protocol lock. Returns true only
        /// when the service reports success and every per-parameter result is ALL_OK; with an empty
        /// result list, only the overall flag counts.
        /// </summary>
        private bool ResetFcsParameter()
        {
            bool resetStatus = false;
            Dictionary<ushort, WriteParamArgs> itemList = new Dictionary<ushort, WriteParamArgs>();
            WriteParamArgs item = new WriteParamArgs { type = eType.ETYPE_BOOL, value = 64u };
            itemList.Add((ushort)ReadParameterKeys.RAM_FACTORY_SETTINGS_RESTORE, item);
            if (this._protocolsManager != null && this._protocolsManager.LockProtocol())
            {
                try
                {
                    object[] arguments = { itemList };
                    object[] rData = this._protocolsManager.ExecuteCommunicationService("WriteParamsNonCons", arguments);

                    if (rData != null && rData.Length == 2)
                    {
                        if (rData[0] is bool && rData[1] is eReadWriteParam[])
                        {
                            eReadWriteParam[] Data = (eReadWriteParam[])rData[1];
                            var res = (bool)rData[0];
                            foreach (eReadWriteParam result in Data)
                            {
                                res &= (result == eReadWriteParam.ALL_OK);
                            }
                            resetStatus = res;

                            // Waits four seconds after a well-formed reply before returning,
                            // whether or not the reset succeeded.
                            System.Threading.Thread.Sleep(4000);
                        }
                        else
                        {
                            // The error is reported only for a two-element reply of the wrong
                            // types. A null or differently sized reply returns false without a
                            // message.
                            kernel.ServicesManager.NotifyError(ErrorLevel.Error, Resources.ERROR_RESET_TO_FACTORY_SETTINGS);
                        }
                    }
                }
                finally
                {
                    this._protocolsManager.ReleaseProtocolLock();
                }
            }
            return resetStatus;
        }

        /// <summary>
        /// mask is used as a bit position: GetBoolean(2, bits) returns bits[2], and a position past
        /// the array's length throws ArgumentOutOfRangeException.
        /// </summary>
        private bool GetBoolean(byte mask, System.Collections.BitArray value)
        {
            return value[mask];
        }
    }
}
