/*
 * Decodes the status word returned by DeviceStatusHandler into named device-state flags and writes
 * them to the parameters of the environment DeviceStates configuration. The constructor maps each
 * name in _deviceStates to the "value" attribute of the matching parameter. UpdateStatusAttributes
 * then rebuilds _statusAttributeValues from a fresh read and pushes each entry whose name has an
 * attribute. IsMotorRunning, IsCurrentInjection and IsReadyForGatingRequest answer from that last
 * decoded dictionary, so they return false until a successful read and repeat old values while
 * reads come back short. Bit and element positions are virtual properties so subclasses can remap
 * the layout.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using CommonDtmShared;
using RENLAVO.SysDev.Architecture;
using ParametersManager.Architecture;
using ParametersManager.Valorizations.Attributes;
using ParametersManager.Valorizations.Configurations;
using ParametersManager.Valorizations.Model;
using ParametersManager.Valorizations.Parameters;

namespace CommonDtmComponent.ServicesHandlers
{
    public class DTMStatusAttributeHandler
    {
        #region Field and propertes

        /// <summary>
        /// Replaced as a whole on each read of at least four elements. It is kept as it was when a
        /// read is shorter or null, and it is null before the first good read.
        /// </summary>
        private IDictionary<string, object> _statusAttributeValues;

        protected readonly DeviceStatusHandler _deviceStatusHandler;
        private readonly ParametersManagerBrick _environmentPm;
        /// <summary>
        /// Holds only those names from _deviceStates whose parameter exists; writes to any other
        /// name are dropped.
        /// </summary>
        private readonly Dictionary<string, IAttribute> _statusAttributes;

        private const string MemoInProgress = "MemoInProgress";
        private const string HighPowerSupply = "HighPowerSupply";
        private const string MotorRunning = "MotorRunning";
        private const string CurrentInjection = "CurrentInjection";
        private const string RunningForward = "RunningForward";
        private const string InFault = "InFault";
        private const string FaultDetails = "FaultDetails";
        private const string FaultResetAllowed = "FaultResetAllowed";
        /// <summary>
        /// The string values, not the constant names, are the parameter names looked up in the
        /// configuration, so they must match it exactly.
        /// </summary>
        private const string DeviceControlledByAnotherPs3 = "DeviceControledByAnotherPS3";
        private const string DeviceControlledByPs3 = "DeviceControledByPS3";
        private const string LocalModeForced = "LocalModeForced";
        private const string ReadyForGatingRequest = "ReadyForGatingRequest";
        private const string DisableVolta = "NotReadyForGatingRequest_DisableVolta";
        private const string DcStop = "NotReadyForGatingRequest_DCStop";
        private const string FastStop = "NotReadyForGatingRequest_FastStop";
        private const string SafeTorqueOff = "NotReadyForGatingRequest_SafeTorqueOff";
        private const string ActiveConfLocked = "ActiveConfLocked";
        private const string PowerRemoval = "NotReadyForGatingRequest_PowerRemoval";
        private const string Velocity = "Velocity";
        private const string CurrentFault = "CurrentFault";
        private const string ActiveCmdChannel = "ActiveCmdChannel";

        private const string CoastToStopActivated = "CoastToStopAllowed";
        private const string PreHeatingActivated = "PreHeatingAllowed";
        private const string Motor2StateActivated = "Motor2StateActivated";

        private ushort currentFaultValue;

        private const string DeviceStateConfiguration = "MDL#Environment|CFG#DeviceStates";

        /// <summary>
        /// Names mirrored to attributes. The function-status flags added in ReadStatusAttributes
        /// are not listed, so they stay in the dictionary only. CurrentFault is listed but not
        /// decoded from the word; it is written through SetCurrentFault instead.
        /// </summary>
        private readonly string[] _deviceStates =
        {
            MemoInProgress, HighPowerSupply, MotorRunning, CurrentInjection, RunningForward, InFault,
            FaultDetails, FaultResetAllowed, DeviceControlledByAnotherPs3, DeviceControlledByPs3,
            LocalModeForced, ReadyForGatingRequest, DisableVolta, DcStop, FastStop, SafeTorqueOff,
            ActiveConfLocked, PowerRemoval, Velocity, CurrentFault
        };
        #endregion
        /// <summary>
        /// Has no initializer, so the coast-to-stop flag defaults to bit 0 of the function-status
        /// element; MemorizationInProgressBitPosition likewise defaults to bit 0 of the status
        /// word.
        /// </summary>
        protected virtual byte CoastToStopPosition { get; }
        /// <summary>
        /// Bit positions index the BitArray built from the first four status elements. Each check
        /// tests Length first, so a position past the end yields false instead of throwing.
        /// </summary>
        protected virtual byte ForcedLocalBitPosition { get; } = 9;
        /// <summary>
        /// LastDriveFaultPosition and DeviceFunctionStatusBytePosition are element indexes into the
        /// status word, not bit positions.
        /// </summary>
        protected virtual int LastDriveFaultPosition { get; } = 4;
        protected virtual int DeviceFunctionStatusBytePosition { get; } = 10;
        protected virtual byte Motor2StatePosition { get; } = 2;
        protected virtual byte PreHeatingStatusPosition { get; } = 1;
        protected virtual byte ActiveConfLockedBitPosition { get; } = 15;
        protected virtual byte SafeTorqueBitPosition { get; } = 14;
        protected virtual byte FastStopOrderBitPosition { get; } = 13;
        protected virtual byte DcStopOrderBitPosition { get; } = 12;
        protected virtual byte DisableVoltageOrderBitPosition { get; } = 11;
        protected virtual byte GatingReadyBitPosition { get; } = 10;
        protected virtual byte MemorizationInProgressBitPosition { get; }
        protected virtual byte HighPowerStateBitPosition { get; } = 1;
        protected virtual byte Bit3CurrentInjected { get; } = 3;
        protected virtual byte Bit2MotorIsRunning { get; } = 2;
        protected virtual byte ControlledByACommToolBitPosition { get; } = 7;
        protected virtual byte ControlledByMyCommToolBitPosition { get; } = 8;
        protected virtual byte DriveInFaultBitPosition { get; } = 5;
        protected virtual byte FaultResetAllowedBitPosition { get; } = 6;

        /// <summary>
        /// Exceptions are swallowed. A failure before _statusAttributes is created leaves it null;
        /// later writes then throw inside their own catch blocks and do nothing.
        /// </summary>
        public DTMStatusAttributeHandler(IDeviceBrick deviceBrick, DeviceStatusHandler deviceStatusHandler)
        {
            try
            {
                _deviceStatusHandler = deviceStatusHandler;
                _environmentPm =
                    deviceBrick.Kernel.ElementsProvider.GetElement<ParametersManagerBrick>(deviceBrick.Kernel.DomainId +
                                                                                           "#SystemDeviceModule#SystemDeviceModule.CD.ExtraData.ParameterModel");
                _statusAttributes = new Dictionary<string, IAttribute>();
                InitializeStatusAttributes();
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Writes only names registered at construction; unknown ids are ignored without error.
        /// </summary>
        public void SetStatusParametersAttributesVale(string attributeId, object value)
        {
            try
            {
                if (_statusAttributes.ContainsKey(attributeId))
                {
                    _statusAttributes[attributeId].ChangeFrom(this, value);
                }
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Nothing in this class refills the map afterwards, so every later write becomes a no-op.
        /// </summary>
        public void ClearStatusAttributes()
        {
            try
            {
                _statusAttributes.Clear();
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// If the read leaves _statusAttributeValues null, enumerating its keys throws and the
        /// catch ends the call with nothing written. A short read after an earlier good one
        /// re-pushes the previous values.
        /// </summary>
        public void UpdateStatusAttributes()
        {
            try
            {
                ReadStatusAttributes();
                if (_statusAttributes != null)
                {
                    foreach (string attributeId in _statusAttributeValues.Keys)
                    {
                        SetStatusParametersAttributesVale(attributeId, _statusAttributeValues[attributeId]);
                    }
                }
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Public so callers can test a BitArray of their own; the default position is bit 9.
        /// </summary>
        public bool IsLocalModeForced(BitArray statusBits)
        {
            bool result = false;

            try
            {
                result = statusBits.Length > ForcedLocalBitPosition && statusBits[ForcedLocalBitPosition];
            }
            catch (Exception)
            {
            }

            return result;
        }

        /// <summary>
        /// Hook for subclasses; the base returns null.
        /// </summary>
        public virtual object GetCurrentFault()
        {
            return null;
        }

        /// <summary>
        /// Writes the CurrentFault attribute directly, because ReadStatusAttributes never sets this
        /// key.
        /// </summary>
        public void SetCurrentFault(object currentFault)
        {
            try
            {
                SetStatusParametersAttributesVale( CurrentFault,  currentFault);
            }
            catch (Exception)
            {
            }
        }

        public bool IsMotorRunning()
        {
            bool result = false;
            try
            {
                if (_statusAttributeValues != null && _statusAttributeValues.ContainsKey(MotorRunning))
                {
                    // Convert.ToBoolean unboxes the stored bool; a missing key or a null
                    // dictionary gives false.
                    result = Convert.ToBoolean(_statusAttributeValues[MotorRunning]);
                }
            }
            catch (Exception)
            {
            }

            return result;
        }

        public bool IsCurrentInjection()
        {
            bool result = false;
            try
            {
                if (_statusAttributeValues != null && _statusAttributeValues.ContainsKey(CurrentInjection))
                {
                    result = Convert.ToBoolean(_statusAttributeValues[CurrentInjection]);
                }
            }
            catch (Exception)
            {
            }

            return result;
        }

        /// <summary>
        /// Reads the decoded dictionary, unlike the private overload that tests a BitArray;
        /// DTMControlPanelOpsStatusHandler uses this public method for its local stop flag.
        /// </summary>
        public bool IsReadyForGatingRequest()
        {
            bool result = false;
            try
            {
                if (_statusAttributeValues != null && _statusAttributeValues.ContainsKey(ReadyForGatingRequest))
                {
                    result = Convert.ToBoolean(_statusAttributeValues[ReadyForGatingRequest]);
                }
            }
            catch (Exception)
            {
            }

            return result;
        }

        public bool IsStoppedFromGdt()
        {
            bool result = false;
            try
            {
                // Formats the value in base 2 and pads it to at least 16 digits; the character at
                // Length - 15 is bit 14 counted from the least significant end, whatever the
                // length. Example: 16384 gives "0100000000000000", whose character at index 1 is
                // '1', so the result is true. Any exception from the read or the cast leaves
                // false.
                string val = Convert.ToString((int) _deviceStatusHandler.ReadEtaParameter(), 2)
                    .PadLeft(16, '0');
                if (val.Substring(val.Length - 15, 1) == "1")
                {
                    result = true;
                }
            }
            catch (Exception)
            {
            }

            return result;
        }

        private void ReadStatusAttributes()
        {
            // A null status handler or a null read skips decoding entirely.
            var statusWord = _deviceStatusHandler?.ReadStatusAndVelocityObject();
            if (statusWord != null && statusWord.Length >= 4)
            {
                // Elements go in reverse order, so statusWord[3] fills the lowest positions:
                // position 2 (motor running) is bit 2 of statusWord[3].
                BitArray bitArray = new BitArray(new[]
                {
                    statusWord[3], statusWord[2], statusWord[1], statusWord[0]
                });

                // A fresh dictionary on each read, so the three function-status keys are present
                // only while words have more than DeviceFunctionStatusBytePosition elements.
                _statusAttributeValues = new Dictionary<string, object>
                {
                    { MemoInProgress, IsMnemoInProgress(bitArray)},
                    { HighPowerSupply, IsHighPowerSupply(bitArray)},
                    { CurrentInjection, IsCurrentInjected(bitArray)},
                    { MotorRunning, IsMotorRunning(bitArray)},
                    { DeviceControlledByAnotherPs3, IsDeviceControlledByAnotherPs3(bitArray)},
                    { DeviceControlledByPs3, IsDeviceControlledByPs3(bitArray)},
                    { LocalModeForced, IsLocalModeForced(bitArray)},
                    { ReadyForGatingRequest, IsReadyForGatingRequest(bitArray)},
                    { DisableVolta, NotReadyForGatingRequestDisableVoltage(bitArray)},
                    { DcStop, NotReadyForGatingRequestDcStop(bitArray)},
                    { FastStop, NotReadyForGatingRequestFastStop(bitArray)},
                    { SafeTorqueOff, NotReadyForGatingRequestSafeTorqueOff(bitArray)},
                    { ActiveConfLocked, IsActiveConfLocked(bitArray)},
                    { InFault, IsDriveInFault(bitArray)},
                    { FaultResetAllowed, IsFaultResetAllowed(bitArray)}
                };

                // The element at LastDriveFaultPosition when present, else 0; for example, a word
                // of four elements gives 0.
                currentFaultValue = (ushort)(statusWord.Length > LastDriveFaultPosition
                    ? statusWord[LastDriveFaultPosition]
                    : 0);

                // The function-status element gets its own BitArray, so positions count from 0
                // within that element: by default coast-to-stop is 0, pre-heating 1 and motor 2
                // state 2.
                if (statusWord.Length > DeviceFunctionStatusBytePosition)
                {
                    BitArray bitArray2 = new BitArray(new[]
                    {
                        statusWord[DeviceFunctionStatusBytePosition]
                    });

                    _statusAttributeValues.Add(PreHeatingActivated, IsPreHeatingActivated(bitArray2));
                    _statusAttributeValues.Add(CoastToStopActivated, IsCoastToStopActivated(bitArray2));
                    _statusAttributeValues.Add(Motor2StateActivated, IsMotor2StateActivated(bitArray2));
                }
            }
        }

        private bool IsMotor2StateActivated(BitArray functionStatsBits)
        {
            return functionStatsBits.Length > Motor2StatePosition && functionStatsBits[Motor2StatePosition];
        }

        private bool IsCoastToStopActivated(BitArray functionStatsBits)
        {
            return functionStatsBits.Length > CoastToStopPosition && functionStatsBits[CoastToStopPosition];
        }

        private bool IsPreHeatingActivated(BitArray functionStatsBits)
        {
            return functionStatsBits.Length > PreHeatingStatusPosition &&
                   functionStatsBits[PreHeatingStatusPosition];
        }

        private bool IsActiveConfLocked(BitArray statusBits)
        {
            return statusBits.Length > ActiveConfLockedBitPosition && statusBits[ActiveConfLockedBitPosition];
        }

        private bool NotReadyForGatingRequestSafeTorqueOff(BitArray statusBits)
        {
            return statusBits.Length > SafeTorqueBitPosition && statusBits[SafeTorqueBitPosition];
        }

        private bool NotReadyForGatingRequestFastStop(BitArray statusBits)
        {
            return statusBits.Length > FastStopOrderBitPosition && statusBits[FastStopOrderBitPosition];
        }

        private bool NotReadyForGatingRequestDcStop(BitArray statusBits)
        {
            return statusBits.Length > DcStopOrderBitPosition && statusBits[DcStopOrderBitPosition];
        }

        private bool NotReadyForGatingRequestDisableVoltage(BitArray statusBits)
        {
            return statusBits.Length > DisableVoltageOrderBitPosition &&
                   statusBits[DisableVoltageOrderBitPosition];
        }

        private bool IsReadyForGatingRequest(BitArray statusBits)
        {
            return statusBits.Length > GatingReadyBitPosition && statusBits[GatingReadyBitPosition];
        }

        private bool IsMnemoInProgress(BitArray statusBits)
        {
            return statusBits.Length > MemorizationInProgressBitPosition &&
                   statusBits[MemorizationInProgressBitPosition];
        }

        private bool IsHighPowerSupply(BitArray statusBits)
        {
            return statusBits.Length > HighPowerStateBitPosition && statusBits[HighPowerStateBitPosition];
        }

        private bool IsCurrentInjected(BitArray statusBits)
        {
            return statusBits.Length > Bit3CurrentInjected && statusBits[Bit3CurrentInjected];
        }

        private bool IsMotorRunning(BitArray statusBits)
        {
            return statusBits.Length > Bit2MotorIsRunning && statusBits[Bit2MotorIsRunning];
        }

        private bool IsDeviceControlledByAnotherPs3(BitArray statusBits)
        {
            return statusBits.Length > ControlledByACommToolBitPosition &&
                   statusBits[ControlledByACommToolBitPosition];
        }

        private bool IsDeviceControlledByPs3(BitArray statusBits)
        {
            return statusBits.Length > ControlledByMyCommToolBitPosition &&
                   statusBits[ControlledByMyCommToolBitPosition];
        }

        private bool IsDriveInFault(BitArray statusBits)
        {
            return statusBits.Length > DriveInFaultBitPosition && statusBits[DriveInFaultBitPosition];
        }

        private bool IsFaultResetAllowed(BitArray statusBits)
        {
            return statusBits.Length > FaultResetAllowedBitPosition && statusBits[FaultResetAllowedBitPosition];
        }

        /// <summary>
        /// Adds one entry for each listed name whose parameter exists. The 20 names in
        /// _deviceStates are distinct, so Add never meets a duplicate key. A missing configuration
        /// leaves the map empty, and a null _environmentPm throws into the constructor's catch.
        /// </summary>
        private void InitializeStatusAttributes()
        {
            var configuration = _environmentPm.GetElement(DeviceStateConfiguration) as IConfiguration;
            if (configuration != null)
            {
                foreach (string statusVariable in _deviceStates)
                {
                    IParameter parameter = configuration.GetParameter(statusVariable);
                    if (parameter != null)
                    {
                        IExtendedAttribute extendedAttribute = parameter.GetAttribute("value");
                        _statusAttributes.Add(statusVariable, extendedAttribute);
                    }
                }
            }
        }
    }
}
