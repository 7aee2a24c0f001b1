/*
 * Decodes the drive's status-and-velocity response into named boolean flags and a fault code, and
 * caches them as a snapshot. It also pushes the flags into the "value" attributes of the
 * environment's DeviceStates configuration. UpdateStatusAttributes reads the response through
 * DeviceStatusHandler, rebuilds the snapshot from the bits of its first four elements, the fault
 * element and a function-status element, and writes each entry that has a bound attribute. The
 * public getters read only that snapshot, so they report the state of the last successful read and
 * false before one. IsStoppedFromGdt is the exception: it queries the device directly on every
 * call.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Ats48PlusSystemServices;
using RENLAVO.SysDev.Architecture;
using ParametersManager.Architecture;
using ParametersManager.Valorizations.Attributes;
using ParametersManager.Valorizations.Parameters;
using ATS48PlusServicesCommon.Utilities;
using ParametersManager.Valorizations.Configurations;

namespace ATS48PlusServicesCommon.ServicesHandlers
{
    /// <summary>
    /// This class reads and stores the statuses related to the device
    /// </summary>
    public class StatusAttributeHandler
    {
        
        /// <summary>
        /// This dictionary stores the device statuses.
        /// </summary>
        private IDictionary<string,object> _statusAttributeValues;

        readonly DeviceStatusHandler _deviceStatusHandler;
        private readonly ParametersManagerBrick _environmentPm;

        /// <summary>
        /// Attribute bound to each DeviceStates id, filled once by InitializeStatusAttributes;
        /// ChangeAttributeValue only reaches ids present here.
        /// </summary>
        readonly Dictionary<string, IAttribute> _statusAttributes;

        private const string MemoInProgress = "MemoInProgress";
        private const string HighPowerSupply = "HighPowerSupply";
        private const string MotorRunning = "MotorRunning";
        private const string CurrentInjection = "CurrentInjection";
        private const string RunningForward = "RunningForward";
        private const string InFault = "InFault";
        private const string FaultDetails = "FaultDetails";
        private const string FaultResetAllowed = "FaultResetAllowed";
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

        /// <summary>
        /// Fault code taken from response element 4 on the last non-null read; 0 before any read or
        /// when the response is too short.
        /// </summary>
        ushort currentFaultValue;

        /// <summary>
        /// Ids bound to DeviceStates attributes. RunningForward, FaultDetails, PowerRemoval,
        /// Velocity and CurrentFault are not produced by ReadStatusAttributes, so they change only
        /// through ChangeAttributeValue, SetCurrentFault for CurrentFault. The three function flags
        /// are produced but not listed, so they are only readable through the getters.
        /// </summary>
        private readonly string[] _deviceStates = {
            MemoInProgress,
            HighPowerSupply,
            MotorRunning,
            CurrentInjection,
            RunningForward,
            InFault,
            FaultDetails,
            FaultResetAllowed,
            DeviceControlledByAnotherPs3,
            DeviceControlledByPs3,
            LocalModeForced,
            ReadyForGatingRequest,
            DisableVolta,
            DcStop,
            FastStop,
            SafeTorqueOff,
            ActiveConfLocked,
            PowerRemoval,
            Velocity,
            CurrentFault,
        };

        public StatusAttributeHandler(IDeviceBrick deviceBrick, DeviceStatusHandler deviceStatusHandler)
        {
            _deviceStatusHandler = deviceStatusHandler;
            _environmentPm = deviceBrick.Kernel.ElementsProvider.GetElement<ParametersManagerBrick>($"{deviceBrick.Kernel.DomainId}#SystemDeviceModule#SystemDeviceModule.CD.ExtraData.ParameterModel");
            // Initial capacity matches the 20 ids in _deviceStates.
            _statusAttributes = new Dictionary<string, IAttribute>(20);
            InitializeStatusAttributes();
        }

        /// <summary>
        /// Changes the status attribute value.
        /// </summary>
        /// <param name="attributeId">The attribute id.</param>
        /// <param name="value">The new value.</param>
        public void ChangeAttributeValue(string attributeId, object value)
        {
            try
            {
                if (_statusAttributes.ContainsKey(attributeId))
                {
                    // Ids with no bound attribute are ignored, and exceptions from ChangeFrom
                    // don't reach the caller.
                    _statusAttributes[attributeId].ChangeFrom(this, value, true);
                }
            }
            catch (Exception ex)
            {
            }
        }

        public void ClearStatusAttributes()
        {
            // Nothing in this class binds the attributes again, so later updates change no
            // attribute until the handler is recreated.
            _statusAttributes.Clear();
        }

        /// <summary>
        /// Reads the motor response and writes the device statuses into the local DDTs on each bit.
        /// </summary>
        public void UpdateStatusAttributes()
        {
            try
            {
                // A null response leaves the previous snapshot in place, so the loop below writes
                // those values again.
                ReadStatusAttributes();
                // Write the status into the the local DDTs
                if (_statusAttributes != null)
                {
                    // Keys produced in the snapshot but absent from _statusAttributes are skipped
                    // inside ChangeAttributeValue.
                    foreach (string id in _statusAttributeValues.Keys)
                    {
                        ChangeAttributeValue(id, _statusAttributeValues[id]);
                    }


                }
            }
            catch (Exception ex)
            {
            }
        }

        private void ReadStatusAttributes()
        {
            var response = _deviceStatusHandler.ReadStatusAndVelocityObject();

            if (response != null)
            {
                // The elements are reversed so that bit 0 is the lowest bit of response[3]. The
                // mapping is: 0 memo in progress, 1 high power supply, 2 motor running, 3 current
                // injection, 5 in fault, 6 fault reset allowed, 7 and 8 the two PS3 control flags,
                // 9 local mode forced, 10 ready for gating, 11 to 14 the not-ready reasons, 15
                // active configuration locked. Bit 4 is not read.
                BitArray statusBits = new BitArray(new[] { response[3], response[2], response[1], response[0] });

                // A new dictionary replaces the previous snapshot. The function flags from an
                // earlier read therefore don't carry over when the next response is too short to
                // contain them.
                _statusAttributeValues = new Dictionary<string, object>
                {
                    {MemoInProgress, IsMnemoInProgress(statusBits)},
                    {HighPowerSupply, IsHighPowerSupply(statusBits)},
                    {CurrentInjection, IsCurrentInjected(statusBits)},
                    {MotorRunning, IsMotorRunning(statusBits)},
                    {DeviceControlledByAnotherPs3, IsDeviceControlledByAnotherPs3(statusBits)},
                    {DeviceControlledByPs3, IsDeviceControlledByPs3(statusBits)},
                    {LocalModeForced , IsLocalModeForced(statusBits)},
                    {ReadyForGatingRequest, IsReadyForGatingRequest(statusBits) },
                    {DisableVolta, NotReadyForGatingRequestDisableVoltage(statusBits)},
                    {DcStop, NotReadyForGatingRequestDcStop(statusBits) },
                    {FastStop , NotReadyForGatingRequestFastStop(statusBits)},
                    {SafeTorqueOff, NotReadyForGatingRequestSafeTorqueOff(statusBits)},
                    {ActiveConfLocked, IsActiveConfLocked(statusBits) },

                    {InFault, IsDriveInFault(statusBits)},
                    {FaultResetAllowed, IsFaultResetAllowed(statusBits)},
                };

               
                
                var faultIndex = 4;
                // The fault element is narrowed to ushort and later cast to LftParameterEnumValues
                // by GetCurrentFault.
                currentFaultValue = (ushort)(response.Length > faultIndex ? response[faultIndex] : 0);

                var functioningIndex = 10;
                // The function-status element exists only when the response has at least 11
                // elements; otherwise the three function flags are absent and their getters return
                // false.
                if (response.Length > functioningIndex)
                {
                    // Function bits from the lowest bit of response[10]: 0 coast to stop, 1
                    // preheating, 2 Motor2 state.
                    BitArray functionStatsBits = new BitArray(new[] { response[functioningIndex] });
                    _statusAttributeValues.Add(PreHeatingActivated, IsPreHeatingActivated(functionStatsBits));
                    _statusAttributeValues.Add(CoastToStopActivated, IsCoastToStopActivated(functionStatsBits));
                    _statusAttributeValues.Add(Motor2StateActivated, IsMotor2StateActivated(functionStatsBits));
                }
            }
        }

        private bool IsMotor2StateActivated(BitArray functionStatsBits)
        {
            byte index = 2;
            // Each bit reader returns false when the array is shorter than the index, rather than
            // throwing.
            return functionStatsBits.Length > index && functionStatsBits[index];
        }

        private bool IsCoastToStopActivated(BitArray functionStatsBits)
        {
            byte index = 0;
            return functionStatsBits.Length > index && functionStatsBits[index];
        }

        private bool IsPreHeatingActivated(BitArray functionStatsBits)
        {
            byte index = 1;
            return functionStatsBits.Length > index && functionStatsBits[index];
        }

        private bool IsActiveConfLocked(BitArray statusBits)
        {
            byte index = 15;
            return statusBits.Length > index && statusBits[index];
        }

        private bool NotReadyForGatingRequestSafeTorqueOff(BitArray statusBits)
        {
            byte index = 14;
            return statusBits.Length > index && statusBits[index];
        }

        private bool NotReadyForGatingRequestFastStop(BitArray statusBits)
        {
            byte index = 13;
            return statusBits.Length > index && statusBits[index];
        }

        private bool NotReadyForGatingRequestDcStop(BitArray statusBits)
        {
            byte index = 12;
            return statusBits.Length > index && statusBits[index];
        }

        private bool NotReadyForGatingRequestDisableVoltage(BitArray statusBits)
        {
            byte index = 11;
            return statusBits.Length > index && statusBits[index];
        }

        private bool IsReadyForGatingRequest(BitArray statusBits)
        {
            byte index = 10;
            return statusBits.Length > index && statusBits[index];
        }

        private bool IsMnemoInProgress(BitArray statusBits)
        {
            byte index = 0;
            return statusBits.Length > index && statusBits[index];
        }

        private bool IsHighPowerSupply(BitArray statusBits)
        {
            byte index = 1;
            return statusBits.Length > index && statusBits[index];
        }

        private bool IsCurrentInjected(BitArray statusBits)
        {
            return statusBits.Length > 3 && statusBits[3];
        }

        private bool IsMotorRunning(BitArray statusBits)
        {
            return statusBits.Length > 2 && statusBits[2];
        }

        private bool IsDeviceControlledByAnotherPs3(BitArray statusBits)
        {
            byte index = 7;
            return  statusBits.Length > index && statusBits[index];
        }
        private bool IsDeviceControlledByPs3(BitArray statusBits)
        {
            byte index = 8;
            return statusBits.Length > index && statusBits[index] ;
        }

        public bool IsLocalModeForced(BitArray statusBits)
        {
            byte index = 9;
            return statusBits.Length > index && statusBits[index];
        }


        private bool IsDriveInFault(BitArray statusBits)
        {
            byte index = 5;
            return statusBits.Length > index && statusBits[index];
        }

        private bool IsFaultResetAllowed(BitArray statusBits)
        {
            byte index =6;
            return statusBits.Length > index && statusBits[index];
        }


        private void InitializeStatusAttributes()
        {
            // If the DeviceStates configuration or any of its parameters is missing, that id stays
            // unbound and its updates are dropped.
            var deviceStatesConfig = _environmentPm.GetElement("MDL#Environment|CFG#DeviceStates") as IConfiguration;

            if (deviceStatesConfig != null)
            {
                foreach (string attributeId in _deviceStates)
                {
                    IParameter parameter = deviceStatesConfig.GetParameter(attributeId);

                    if (parameter != null)
                    {
                        IExtendedAttribute attribute = parameter.GetAttribute("value");
                        _statusAttributes.Add(attributeId, attribute);
                    }
                }
            }
        }



        public Ats48PlusParameterEnums.LftParameterEnumValues GetCurrentFault()
        {
            // Returns the fault code from the last read, not the value last passed to
            // SetCurrentFault.
            return (Ats48PlusParameterEnums.LftParameterEnumValues)currentFaultValue;
        }

        public void SetCurrentFault(Ats48PlusParameterEnums.LftParameterEnumValues currentFault)
        {
            // Writes only the CurrentFault attribute; currentFaultValue and GetCurrentFault are
            // unaffected.
            ChangeAttributeValue(CurrentFault, currentFault);
        }

        public bool IsMotorRunning()
        {
            bool result = false;

            try
            {
                // Returns false when there is no snapshot yet, the key is absent, or the cast
                // fails; the same pattern holds for every snapshot getter below.
                if (_statusAttributeValues?.ContainsKey(MotorRunning) ?? false)
                    result = (bool)_statusAttributeValues[MotorRunning];
            }
            catch (Exception ex)
            {
            }

            return result;
        }

        public bool IsCurrentInjection()
        {
            bool result = false;

            try
            {
                if (_statusAttributeValues?.ContainsKey(CurrentInjection) ?? false)
                    result = (bool)_statusAttributeValues[CurrentInjection];
            }
            catch (Exception ex)
            {
            }

            return result;
        }

        public bool IsReadyForGatingRequest()
        {
            bool result = false;

            try
            {
                if (_statusAttributeValues?.ContainsKey(ReadyForGatingRequest) ?? false)
                    result = (bool)_statusAttributeValues[ReadyForGatingRequest];
            }
            catch (Exception ex)
            {
            }

            return result;
        }

        public bool IsStoppedFromGdt()
        {
            // The ETA value is rendered in binary, padded to 16 digits, and the 15th character
            // from the right (bit 14) is tested. For example, 16384 becomes "0100000000000000",
            // whose character at index 1 is "1", so the result is true.
            var bits = Convert.ToString((int)_deviceStatusHandler.ReadEtaParameter(), 2).PadLeft(16, '0');
            var val = bits.Substring(bits.Length - 15,1);
            var result = val == "1";

            return result;
        }

        public bool GetPreHeatingState()
        {
            bool result = false;

            try
            {
                // Present only when the last response contained the function-status element.
                if (_statusAttributeValues?.ContainsKey(PreHeatingActivated) ?? false)
                    result = (bool)_statusAttributeValues[PreHeatingActivated];
            }
            catch (Exception ex)
            {
            }

            return result;
        }

        public bool GetCoastToStopState()
        {
            bool result = false;

            try
            {
                if (_statusAttributeValues?.ContainsKey(CoastToStopActivated) ?? false)
                    result = (bool)_statusAttributeValues[CoastToStopActivated];
            }
            catch (Exception ex)
            {
            }

            return result;
        }

        public bool GetMotor2State()
        {
            bool result = false;

            try
            {
                if (_statusAttributeValues?.ContainsKey(Motor2StateActivated) ?? false)
                    result = (bool)_statusAttributeValues[Motor2StateActivated];
            }
            catch (Exception ex)
            {
            }

            return result;
        }
    }
}
