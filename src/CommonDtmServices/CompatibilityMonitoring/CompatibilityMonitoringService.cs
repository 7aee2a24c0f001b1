/*
 * Watches for a mismatch between two number pairs, VGP and VFD. One pair is read from the drive
 * over the communication link and the other from the device's UInt16 parameters, and the service
 * disconnects when one side is higher in both positions. BeforeRun caches the drive register
 * addresses, and each DoOneStep reads both pairs, compares them and, on a mismatch, shows an OK
 * dialog and runs CompatDisconnect. That method picks StopMotor or DisconnectCommandPanel from the
 * command-state attributes, then runs the Disconnect service and function and raises
 * OnReadyToReleaseProtocol. Waits use DTMAttributeStatusChecker on a timer that sets an
 * AutoResetEvent, which the waiting thread polls in 250 ms slices.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Threading;
using ArchitectureLayer.Services;
using CommonDtmServices.BaseTransferService.Utilities;
using CommonDtmServices.Properties;
using RENLAVO.FM.Architecture;
using RENLAVO.SysDev.Architecture;
using ParametersManager.Valorizations.Attributes;

namespace CommonDtmServices.CompatibilityMonitoring
{
    /// <summary>
    /// Holds the attribute path, the expected boolean and the device brick for one wait. Its
    /// methods match the TimerCallback signature, so a System.Threading.Timer calls them on a
    /// thread-pool thread with the AutoResetEvent as state, not on the thread that is waiting.
    /// </summary>
    public class DTMAttributeStatusChecker
    {
        private readonly bool _valuerWaiting;
        private readonly string _path;
        private readonly DeviceBrick _deviceBrick;

        public DTMAttributeStatusChecker(bool valueWaiting, string attributePath, DeviceBrick device)
        {
            _path = attributePath;
            _deviceBrick = device;
            _valuerWaiting = valueWaiting;
        }

        /// <summary>
        /// Leaves the path null, so CheckStatus on this instance never signals;
        /// WaitTheHmisStateChange builds the checker this way because it only uses CheckHmisStatus.
        /// </summary>
        public DTMAttributeStatusChecker(DeviceBrick deviceBrick)
        {
            try
            {
                _deviceBrick = deviceBrick;
            }
            catch (System.Exception e)
            {
                Debug.Assert(false, e.Message);
            }
        }

        /// <summary>
        /// Sets the event only when the attribute reads exactly the expected value. A null brick or
        /// a null ExtraDataParametersManager turns the comparison into null against a bool, which
        /// is false. An exception during the read is caught and asserted, so that tick passes
        /// without a signal and the next tick retries.
        /// </summary>
        public void CheckStatus(Object stateInfo)
        {
            try
            {
                if ((stateInfo is AutoResetEvent autoEvent) && !string.IsNullOrEmpty(_path))
                {
                    if (_deviceBrick?.ExtraDataParametersManager?.GetAttribute(_path).AsBoolean() == _valuerWaiting)
                    {
                        autoEvent.Set();
                    }
                }
            }
            catch (System.Exception e)
            {
                Debug.Assert(false, e.Message);
            }
        }

        /// <summary>
        /// Virtual hook with the same signature as CheckStatus; this version does nothing with the
        /// event it receives.
        /// </summary>
        public virtual void CheckHmisStatus(Object stateInfo)
        {
        }
    }

    public class CompatibilityMonitoringService : AsynchronousServiceLoop, IAsynchronousServiceLauncher
    {
        #region Constants

        private const string ServiceId = "CompatibilityMonitoringService";
        private readonly IDeviceBrick _deviceBrick;
        /// <summary>
        /// Register addresses for the drive-side reads, filled by ReadVgpAndVfdData in BeforeRun.
        /// They stay 0 if the mbAddress attributes are missing or parsing throws, and the reads
        /// then target address 0.
        /// </summary>
        public ushort VgpParameterAddress;
        public ushort VfdParameterAddress;
        private const string AttributeCommandForcedLocal = "MDL#Environment|CFG#ATVCommandState|PRM#State_LocalForcingActive|ATB#command.state";
        private const string AttributeCommandIsConnected = "MDL#Environment|CFG#ATVCommandState|PRM#State_IsConnected|ATB#command.state";
        private const string AttributeCommandRunState = "MDL#Environment|CFG#ATVCommandState|PRM#State_Running|ATB#command.state";
        private const string AttributeCommandRunAllowed = "MDL#Environment|CFG#ATVCommandState|PRM#State_RunAllowed|ATB#command.state";
        private const string AttributeCommandRunCommandEnabled = "MDL#Environment|CFG#ATVCommandState|PRM#State_RunCommandEnabled|ATB#command.state";
        private const string AttributeCommandDisconnect = "MDL#Environment|CFG#ATVCommandState|PRM#Command_Disconnect|ATB#command.state";
        private const string HmisValueAttribute = "MDL#DeviceParameters|CFG#RAM|PRM#HMIS|ATB#Value";
        private const string ReadParamsNonConsService = "ReadParamsNonCons"; //Non consecutive registers
        #endregion

        #region Constructor

        /// <summary>
        /// Later methods cast the owner to DeviceBrick and to SystemDeviceBrick, so the owner must
        /// be of those types. Otherwise those casts throw InvalidCastException, which the
        /// surrounding catches turn into debug assertions.
        /// </summary>
        public CompatibilityMonitoringService(IDeviceBrick serviceOwner) : base(ServiceId, serviceOwner)
        {
            _deviceBrick = serviceOwner;
        }
        #endregion

        #region Override
        /// <summary>
        /// Returns true even if reading the addresses throws, for example ushort.Parse on text
        /// above 65535. The loop then starts with whichever addresses were set before the failure.
        /// </summary>
        public override bool BeforeRun(params object[] arguments)
        {
            //with respect to TC22229, reading of VGP and VFD param address is done here and not on each step
            try
            {
                ReadVgpAndVfdData();
            }
            catch (System.Exception e)
            {
                Debug.Assert(false, e.Message);
            }
            return true;
        }

        /// <summary>
        /// Reports success in every case and ignores whether the loop was interrupted.
        /// </summary>
        public override object[] AfterRun(bool interupted, params object[] arguments)
        {
            return new object[] { true };
        }

        #endregion


        /// <summary>
        /// Required because this service passes itself as the launcher of the Disconnect device
        /// service; that service's completion is not acted on.
        /// </summary>
        public void NotifyAsynchronousServiceExecutionFinished(string serviceId, IServiceOwner serviceOwner, object[] result)
        {
        }

        /// <summary>
        /// A step that finds an issue stays inside this call until the dialog, the disconnect
        /// sequence and its waits finish. Any exception from the check or the sequence is caught
        /// here and only asserted in debug builds.
        /// </summary>
        protected override void DoOneStep()
        {
            try
            {
                bool isCompatibilityIssue = DoCompatibilityCheck();
                if (isCompatibilityIssue)
                {
                    ShowDisconnectionDialogue();
                }
            }
            catch (System.Exception e)
            {
                Debug.Assert(false, e.Message);
            }
        }

        private void ShowDisconnectionDialogue()
        {
            IList<string> texts = new List<string>();
            texts.Add(Resources.FWC_STMT_TITLE);
            texts.Add(Resources.FWC_STMT_CONNECTED_DRIVE_INCONSISTENT);
            // If no FunctionsManagerBrick is found, the dialog is skipped but CompatDisconnect
            // still runs.
            FunctionsManagerBrick funcMan = _deviceBrick.Kernel.ElementsProvider.GetElements<FunctionsManagerBrick>() as FunctionsManagerBrick;
            funcMan?.DisplayComplexDialogBox("CompatConfirmationId", texts, DialogBoxUtility.DialogBoxStyle.OK);

            CompatDisconnect();
        }

        /// <summary>
        /// Chooses the drive-side action from three command-state attributes. Example: forced-local
        /// false, connected true and running true lead to StopMotor; the same with running false
        /// leads to DisconnectCommandPanel; forced-local true or connected false skips both.
        /// </summary>
        void CompatDisconnect()
        {
            //Get current state of control parameters
            bool forcedLocalState = GetCommandState(AttributeCommandForcedLocal);
            bool isConnectedState = GetCommandState(AttributeCommandIsConnected);
            bool runningState = GetCommandState(AttributeCommandRunState);

            if (!forcedLocalState && isConnectedState)
            {
                if (runningState)
                {
                    StopMotor();
                }
                else
                {
                    DisconnectCommandPanel(AttributeCommandDisconnect, AttributeCommandIsConnected);
                }
            }
            // Runs after whichever branch was taken above, or after none; a null brick makes these
            // ?. calls do nothing.
            _deviceBrick?.ExecuteAsynchronousDeviceService("Disconnect", this);
            ((SystemDeviceBrick)_deviceBrick)?.functionManager.ExecuteFunctionId("Disconnect", this);

            //Notify drive communication driver that protocol can be release to other modules
            _deviceBrick?.Kernel.ServicesManager.NotifyEvent("OnReadyToReleaseProtocol", null);
        }

        /// <summary>
        /// Clears RunAllowed and RunCommandEnabled, then waits for Running to read false and for
        /// the HMIS hook. Only if both waits return true does it restore RunAllowed, set the
        /// firmware-inconsistency flag, send the disconnect command and write RDY to HMIS.
        /// Otherwise it returns with RunAllowed still false and no disconnect command sent.
        /// </summary>
        private void StopMotor()
        {
            SetCommandState(AttributeCommandRunAllowed, false);
            SetCommandState(AttributeCommandRunCommandEnabled, false);
            //Wait for the Running state update
            bool eventResult = WaitTheStateChange(false, AttributeCommandRunState);

            if (eventResult)
            {
                //Wait for the Hmis state update
                eventResult &= WaitTheHmisStateChange();
                if (eventResult)
                {
                    SetCommandState(AttributeCommandRunAllowed, true);
                    SetIsCommandDisconnectDueToFirmwareInconsistencyAttribute(true);
                    // HMIS is written RDY after the IsConnected wait, whatever that wait returns.
                    SetCommandState(AttributeCommandDisconnect, true);
                    //Wait for the IsConnected state update
                    eventResult = WaitTheStateChange(false, AttributeCommandIsConnected);
                    //Change state of HMI for Compatibility warning when state is RDY (UI: 338358)
                    ((SystemDeviceBrick)_deviceBrick).parametersManager.GetAttribute(HmisValueAttribute).ChangeFromString(this, "RDY");
                }
            }
        }

        /// <summary>
        /// Used when the drive is connected but not running. The flag is set before the command,
        /// and CompatDisconnect carries on to the Disconnect service whether or not IsConnected
        /// drops before the wait ends.
        /// </summary>
        private void DisconnectCommandPanel(string attributeCommandDisconnect, string attributeCommandIsConnected)
        {
            SetIsCommandDisconnectDueToFirmwareInconsistencyAttribute(true);
            SetCommandState(attributeCommandDisconnect, true);

            //Wait for the IsConnected state update
            WaitTheStateChange(false, attributeCommandIsConnected);
        }

        //Getter
        bool GetCommandState(string attributePath)
        {
            // Defaults to false for an empty path, a null brick or a missing attribute. In
            // CompatDisconnect, a missing IsConnected attribute therefore skips both drive-side
            // actions.
            bool state = false;

            if (!string.IsNullOrEmpty(attributePath))
            {
                var attribute = ((DeviceBrick)_deviceBrick)?.ExtraDataParametersManager.GetAttribute(attributePath);
                state = attribute?.AsBoolean() ?? false;
            }
            return state;
        }

        bool SetCommandState(string attributePath, bool value)
        {
            // True means only that the path was non-empty: a missing attribute is skipped but the
            // method still reports true.
            bool result = false;

            if (!string.IsNullOrEmpty(attributePath))
            {
                var attribute = ((DeviceBrick)_deviceBrick)?.ExtraDataParametersManager.GetAttribute(attributePath);
                if (attribute == null)
                {
                    //to avoid null exception
                }
                else
                {
                    attribute.ChangeFrom(this, value, true);
                }
                result = true;
            }
            return result;
        }

        /// <summary>
        /// This function performs compatibility check and determines if an incompatibility issue exists. 
        /// </summary>
        /// <returns>True if there exists a compatibility issue</returns>
        private bool DoCompatibilityCheck()
        {
            // Index 0 holds the VGP value and index 1 the VFD value on both sides.
            uint[] drive_compData = new uint[2];
            uint[] device_compData = new uint[2];

            bool isCompatibilityIssue = false;

            // Short-circuits: the device values are read only after the drive read succeeds. A
            // failure on either side reports no issue, so a failed read never triggers the
            // disconnect.
            if (GetDriveCompatData(ref drive_compData) && GetDeviceCompatData(ref device_compData))
            {
                // VGP is compared with VGP and VFD with VFD. Example: device {5,6} with drive {3,4}
                // is an issue because 5>3 and 6>4; device {5,6} with drive {3,9} is not.
                if ((device_compData[0] > drive_compData[0]) && (device_compData[1] > drive_compData[1]))
                {
                    isCompatibilityIssue = true;
                }
                else if ((drive_compData[0] > device_compData[0]) && (drive_compData[1] > device_compData[1]))
                {
                    // Drive ahead in both positions, e.g. drive {7,8} against device {5,6}. Pairs
                    // with an equal value in a position, or one higher and one lower such as {5,6}
                    // against {5,9}, are no issue.
                    isCompatibilityIssue = true;
                }
            }

            return isCompatibilityIssue;
        }

        /// <summary>
        /// Reads VGP first and reads VFD only if VGP succeeded. On a VFD failure, index 0 already
        /// holds the new VGP value while the method returns false; DoCompatibilityCheck then
        /// ignores the array.
        /// </summary>
        private bool GetDriveCompatData(ref uint[] driveCompatData)
        {
            //reading the Drive compat data using Modbus request
            uint driveVgp = 0;
            uint driveActiveVfd = 0;
            bool result = false;
            if (driveCompatData != null && driveCompatData.Length >= 2)
            {
                if (ReadVgpValue(ref driveVgp))
                {
                    driveCompatData[0] = driveVgp;
                    if (ReadVfdcValue(ref driveActiveVfd))
                    {
                        driveCompatData[1] = driveActiveVfd;
                        result = true;
                    }
                }
            }
            return result;
        }

        /// <summary>
        /// Device values come from the UInt16 VGP and VFD attributes in ParametersManager, parsed
        /// from their string form to uint. uint.Parse throws on non-numeric text, and that
        /// exception reaches the catch in DoOneStep.
        /// </summary>
        private bool GetDeviceCompatData(ref uint[] deviceCompatData)
        {
            bool ret = false;

            string attributePathDeviceVFD = "MDL#DeviceParameters|CFG#RAM|PRM#VFD|ATB#Value";
            string attributePathDeviceVGP = "MDL#DeviceParameters|CFG#RAM|PRM#VGP|ATB#Value";

            UInt16Attribute deviceVGP = _deviceBrick.ParametersManager.GetAttribute(attributePathDeviceVGP) as UInt16Attribute;
            UInt16Attribute deviceVFD = _deviceBrick.ParametersManager.GetAttribute(attributePathDeviceVFD) as UInt16Attribute;

            if ((deviceCompatData?.Length >= 2) && (deviceVGP != null) && (deviceVFD != null))
            {
                deviceCompatData[0] = uint.Parse(deviceVGP.AsString());
                deviceCompatData[1] = uint.Parse(deviceVFD.AsString());
                ret = true;
            }
            return ret;
        }

        /// <summary>
        /// Succeeds only for a result shaped {true, uint}; on failure vgpValue keeps its prior
        /// value.
        /// </summary>
        private bool ReadVgpValue(ref uint vgpValue)
        {
            bool readSuccess = false;
            object[] readParamResult = ReadParameterValue(VgpParameterAddress);
            if (readParamResult != null && readParamResult.Length >= 2 && readParamResult[0] is bool vgpReadOk && vgpReadOk)
            {
                if (readParamResult[1] is uint vgpresult)
                {
                    vgpValue = vgpresult;
                    readSuccess = true;
                }
            }
            return readSuccess;
        }

        /// <summary>
        /// Same contract as ReadVgpValue, applied to the VFD address and written with early
        /// returns.
        /// </summary>
        private bool ReadVfdcValue(ref uint vfdcValue)
        {
            object[] readParamResult = ReadParameterValue(VfdParameterAddress);
            if (readParamResult != null && readParamResult.Length >= 2 && readParamResult[0] is bool vfdReadOk && vfdReadOk)
            {
                if (readParamResult[1] is uint vfdresult)
                {
                    vfdcValue = vfdresult;
                    return true;
                }
            }
            return false;
        }


        /// <summary>
        /// Returns {false, 0} when the brick is null, the link is in timeout or the service result
        /// has another shape. Otherwise it returns true with the value of the first
        /// ReadParamResult, boxed as uint so the is uint tests in ReadVgpValue and ReadVfdcValue
        /// match.
        /// </summary>
        private object[] ReadParameterValue(ushort paramAddress)
        {
            uint vgpValue = 0;
            object[] result = new object[] { false, vgpValue };

            if (_deviceBrick != null && !_deviceBrick.ProtocolsManager.IsInTimeout())
            {
                //Read Non consecutive registers
                object[] types = _deviceBrick.ProtocolsManager.ExecuteCommunicationService(ReadParamsNonConsService, paramAddress);
                if (types != null && types.Length >= 2 && types[0] is bool serviceSuccess)
                {
                    DriveTransportServices.DriveTransportTypes.ReadParamResult[] res = types[1] as DriveTransportServices.DriveTransportTypes.ReadParamResult[];
                    if (res != null)
                    {
                        vgpValue = res[0].value;
                        result[0] = true;
                        result[1] = vgpValue;
                    }
                }
            }
            return result;
        }


        /// <summary>
        /// Has no fixed time limit: it keeps waiting while the link is up and the attribute still
        /// resolves. Example: the attribute flips 3.1 s after the timer starts; ticks come at 1.0 s
        /// and every 250 ms after that, so the 3.25 s tick sets the event and the running WaitOne
        /// slice returns true.
        /// </summary>
        private bool WaitTheStateChange(bool waitingValue, string attributePath)
        {
            var autoEvent = new AutoResetEvent(false);
            var checker = new DTMAttributeStatusChecker(waitingValue, attributePath, (DeviceBrick)_deviceBrick);
            // Checks after 1 second, then every 250 ms. Returns false if the wait ends because the
            // link times out or the attribute can no longer be read.
            var timer = new Timer(checker.CheckStatus, autoEvent, 1000, 250);
            bool changed = autoEvent.WaitOne(250);
            while (!changed && _deviceBrick != null && !_deviceBrick.ProtocolsManager.IsInTimeout()
                && ((DeviceBrick)_deviceBrick).ExtraDataParametersManager.GetAttribute(attributePath) != null)
            {
                changed = autoEvent.WaitOne(250);
            }
            // Disposed once the wait ends so the checker stops polling the attribute.
            timer.Dispose();
            return changed;
        }

        private bool WaitTheHmisStateChange()
        {
            var autoEvent = new AutoResetEvent(false);
            var checker = new DTMAttributeStatusChecker((DeviceBrick)_deviceBrick);
            // Uses the base checker, which never sets the event, unless the device brick supplies
            // a derived one. Returns false if the wait ends because the link times out.
            var timer = new Timer(checker.CheckHmisStatus, autoEvent, 1000, 250);
            bool changed = autoEvent.WaitOne(250);
            // Unlike WaitTheStateChange, there is no attribute check here, so only a signal, a
            // null brick or a link timeout ends the loop.
            while (!changed && _deviceBrick != null && !_deviceBrick.ProtocolsManager.IsInTimeout())
            {
                changed = autoEvent.WaitOne(250);
            }
            timer.Dispose();
            return changed;
        }

        /// <summary>
        /// Both callers pass true. A missing element, or one that is not an IAttribute, is skipped
        /// without error.
        /// </summary>
        private void SetIsCommandDisconnectDueToFirmwareInconsistencyAttribute(bool isDueToFirmwareInconsistency)
        {
            const string attributeStateIncompatibilityWarning = "MDL#Environment|CFG#States|CFG#AdditionnalStates|CFG#WarningStates|PRM#IsDisconnectDueToFirmwareInconsistency|ATB#value";
            (((SystemDeviceBrick)_deviceBrick)?.ExtraDataParametersManager.GetElement(attributeStateIncompatibilityWarning) as IAttribute)?.ChangeFrom(this, isDueToFirmwareInconsistency);
        }

        /// <summary>
        /// A missing attribute leaves its address unchanged. A parse exception for VGP also skips
        /// the VFD read, because the catch is in BeforeRun.
        /// </summary>
        private void ReadVgpAndVfdData()
        {
            const string vgpAttribute = "MDL#DeviceParameters|CFG#RAM|PRM#VGP|ATB#mbAddress";
            const string vfdAttribute = "MDL#DeviceParameters|CFG#RAM|PRM#VFD|ATB#mbAddress";

            if (_deviceBrick.ParametersManager.GetAttribute(vgpAttribute) is UInt16Attribute vgp)
            {
                VgpParameterAddress = ushort.Parse(vgp.AsString());
            }
            if (_deviceBrick.ParametersManager.GetAttribute(vfdAttribute) is UInt16Attribute vfd)
            {
                VfdParameterAddress = ushort.Parse(vfd.AsString());
            }
        }
    }
}
